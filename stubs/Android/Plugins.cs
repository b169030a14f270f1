// Stand-in for the Android parts of Xamarin.Essentials, Plugin.Permissions and AndroidX.Core: the permissions.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.Content;
using AndroidPermission = Android.Content.PM.Permission;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Activity Activity;
        static readonly Dictionary<int, TaskCompletionSource<AndroidPermission[]>> requests = new Dictionary<int, TaskCompletionSource<AndroidPermission[]>>();
        static int lastCode = 1000;

        public static void Init(Activity activity, Bundle bundle) => Activity = activity;

        internal static Task<AndroidPermission[]> RequestAsync(string[] permissions)
        {
            var request = new TaskCompletionSource<AndroidPermission[]>();
            requests[++lastCode] = request;
            Activity.RequestPermissions(permissions, lastCode);
            return request.Task;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
        {
            if (requests.Remove(requestCode, out var request))
                request.SetResult(grantResults);
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Camera }

    /// <summary>
    /// Only two statuses in this stub; the plugin also has Disabled, Restricted and Unknown.
    /// </summary>
    public enum PermissionStatus { Denied, Granted }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;
    using Xamarin.Essentials;

    public class CrossPermissions
    {
        static readonly Dictionary<Permission, string> names = new Dictionary<Permission, string> { [Permission.Camera] = Android.Manifest.Permission.Camera };
        public static CrossPermissions Current { get; } = new CrossPermissions();

        static PermissionStatus Status(AndroidPermission answer) => answer == AndroidPermission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(Status(ContextCompat.CheckSelfPermission(Platform.Activity, names[permission])));

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var answers = await Platform.RequestAsync(permissions.Select(p => names[p]).ToArray()).ConfigureAwait(false);
            return permissions.Zip(answers, (p, a) => (p, a)).ToDictionary(x => x.p, x => Status(x.a));
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Looks only in the context's own Granted set, filled by the phone's grant and allow
        /// commands, rather than asking the system.
        /// </summary>
        public static AndroidPermission CheckSelfPermission(Context context, string permission) =>
            context.Granted.Contains(permission) ? AndroidPermission.Granted : AndroidPermission.Denied;
    }
}

// The phone: starts the app's main activity as Android does, then takes one command a line.
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Provider;
using Xamarin.Forms.Platform.Android;

public static class Phone
{
    public static FormsAppCompatActivity Activity { get; private set; }

    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            Do(line);
    }

    public static void Start() => Activity = (FormsAppCompatActivity)Android.App.Activity.LaunchMain(typeof(eHR.Droid.MainActivity).Assembly);

    public static void Do(string line)
    {
        var words = line.Trim().Split(' ', 2);
        var arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "link": Activity.Browser.LoadUrl(arg); break;
            case "file": Activity.Browser.ShowFileChooser(arg); break;
            case "location": Activity.Browser.AskLocation(arg); break;
            case "camera": Activity.Browser.AskCamera(arg); break;
            case "tap": if (!AlertDialog.Tap(arg)) Console.WriteLine("no such choice on screen"); break;
            case "dismiss": AlertDialog.Shown[^1].Cancel(); break;
            case "allow": case "deny": Activity.AnswerPrompt(words[0] == "allow"); break;
            case "grant": Activity.Granted.Add(arg); break;
            case "pick": Activity.Return(Result.Ok, new Intent(null, Android.Net.Uri.Parse(arg))); break;
            case "back": Activity.Return(Result.Canceled, null); break;
            case "shoot":
                // Writes an empty file where the camera app would save the photo, at the output
                // path of the last started intent.
                File.WriteAllBytes(new Uri(Activity.Started.Extras[MediaStore.ExtraOutput].ToString()).LocalPath, new byte[0]);
                Activity.Return(Result.Ok, null);
                break;
            default: Console.WriteLine("unknown command: see the README"); break;
        }
    }
}

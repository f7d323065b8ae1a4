// The start: does Unity's part and no more. It points the stand-ins at the data and the save, creates the first
// scene, creates each later scene's roots when the game loads it, runs frames at a fixed step and ends on
// Application.Quit or after the seconds given on the command line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        /// <summary>The fixed frame step, in seconds.</summary>
        public const float FRAME = 1f / 30f;

        /// <summary>Usage: host [seconds to run, default 60] [save folder, default ./save]</summary>
        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 60f;
            string save = args.Length > 1 ? args[1] : Path.Combine(Directory.GetCurrentDirectory(), "save");
            Boot(save, Path.Combine(Directory.GetCurrentDirectory(), "cloud"));
            Run(seconds);
            Console.WriteLine("Host: stopped in scene '" + Application.loadedLevelName + "' after " + Time.realtimeSinceStartup.ToString("F1", CultureInfo.InvariantCulture)
                + " s" + (Engine.QuitRequested ? " (Application.Quit)" : ""));
            return 0;
        }

        /// <summary>Points the stand-ins at the save and cloud folders and loads the first scene.</summary>
        public static void Boot(string saveFolder, string cloudFolder)
        {
            Engine.SavePath = saveFolder;
            Engine.CloudPath = cloudFolder;
            Directory.CreateDirectory(saveFolder);
            Directory.CreateDirectory(cloudFolder);
            Engine.SceneLoader = Scenes.Create;
            Engine.LoadScene(Scenes.START);
        }

        /// <summary>Runs frames until Application.Quit or until the seconds have passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (!Engine.QuitRequested && Time.realtimeSinceStartup < end) Engine.Frame(FRAME);
        }
    }
}

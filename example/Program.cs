/*
 * Does the host's part for the plugin whose DLL is given: loads it and adds each plugin to a
 * GameObject, as the loader does, then runs frames, as the game does, with one boombox that starts
 * before loading ends and one that starts after. It prints what each boombox holds and plays.
 */
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: dotnet run --project example -- <plugin folder>/BoomboxValmeno.dll");
                return 1;
            }

            Assembly plugin = Assembly.LoadFrom(Path.GetFullPath(args[0]));
            foreach (Type type in plugin.GetTypes())
                if (type.GetCustomAttribute<BepInPlugin>() != null)
                    new GameObject(type.Name).AddComponent(type);

            BoomboxItem early = MakeBoombox("Boombox 1");
            while (Engine.RunFrame())
            {
            }
            BoomboxItem late = MakeBoombox("Boombox 2");
            Engine.RunFrame();

            foreach (BoomboxItem boombox in new[] { early, late })
            {
                Console.WriteLine(boombox.name + " holds " + boombox.musicAudios.Length + " songs");
                foreach (Renderer renderer in boombox.GetComponentsInChildren<Renderer>(true))
                    foreach (Material material in renderer.materials)
                        Console.WriteLine("  " + material.name + ": " + material.color);
            }

            Play(early, true);
            Play(late, true);
            Play(early, false);
            Play(early, true);
            Play(late, true);
            return 0;
        }

        private static BoomboxItem MakeBoombox(string name)
        {
            GameObject gameObject = new GameObject(name);
            gameObject.AddComponent<Renderer>().materials = new[]
            {
                new Material("Tech_StereoBlue_BlueBoomboxPlastic (Instance)", "_Color"),
                new Material("Tech_StereoBlack (Instance)", "_Color"),
                new Material("BlueBoomboxPlastic_Unlit (Instance)")
            };
            return gameObject.AddComponent<BoomboxItem>();
        }

        private static void Play(BoomboxItem boombox, bool startMusic)
        {
            boombox.StartMusic(startMusic);
            Console.WriteLine(boombox.name + (startMusic ? " plays " + boombox.playingClip?.name : " stops"));
        }
    }
}

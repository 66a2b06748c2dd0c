// The host's part for the start (stand-in for the first scene's content and the player loop): it
// creates what the first scene holds and wires the fields the scene would have serialized.
using qhInput;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    public static class FirstScene
    {
        /// <summary>Creates the first scene's objects; they wake as one scene would (all Awake before any Start).</summary>
        public static void Build()
        {
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            var roots = new[] { new GameObject("ConfigManager"), new GameObject("InputMgr"), new GameObject("Canvas"), new GameObject("GameMain"), new GameObject("Splash") };
            foreach (var r in roots) r.SetActive(false);
            var config = roots[0]; var input = roots[1]; var canvas = roots[2]; var main = roots[3]; var splash = roots[4];

            config.AddComponent<ConfigManager>();
            var inputMgr = input.AddComponent<InputMgr>();

            canvas.AddComponent<Canvas>();
            var startPage = new GameObject("startPage");
            startPage.transform.SetParent(canvas.transform, false);
            startPage.AddComponent<Image>();

            var audio = new GameObject("audioControl");
            audio.transform.SetParent(main.transform, false);
            audio.AddComponent<AudioSource>().clip = AudioClip.Create("bgm", 44100 * 60, 1, 44100, false);
            audio.AddComponent<MusicControl>();
            var click = new GameObject("UICommonClick");
            click.transform.SetParent(main.transform, false);
            click.AddComponent<AudioSource>();
            var gameMain = main.AddComponent<GameMain>();
            gameMain.audioControl = audio;
            gameMain.d_input_mgr = inputMgr;

            var imgStart = new GameObject("imgStart");
            imgStart.transform.SetParent(splash.transform, false);
            splash.AddComponent<Splash>().imgStart = imgStart.AddComponent<Image>();

            foreach (var r in roots) r.SetActive(true);
        }
    }

    public static class Program
    {
        /// <summary>Runs the first scene until the game loads the next one, printing the log.</summary>
        public static int Main(string[] args)
        {
            FirstScene.Build();
            string first = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            bool left = Player.Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != first, 30f);
            System.Console.WriteLine("[player] scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            return left ? 0 : 1;
        }
    }
}

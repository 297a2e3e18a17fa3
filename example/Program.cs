// Does the engine's part for the opening: builds the first scene and the title scene in code, as
// the scene files would hold them, steps time, touches the screen and presses the title's button,
// and prints the sounds that the game started and the levels that it loaded.
using UnityEngine;

static class Program
{
    static int s_Printed;

    static void Main()
    {
        Engine.Reset();
        Engine.RegisterScene("Title", BuildTitle);

        GameObject root = new GameObject("Logo scene");
        root.SetActive(false);
        GameObject camera = Child(root, "Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        Child(root, "FingerGestures").AddComponent<FingerGestures>();
        // The scene's manager, which MgrUnlock locks or unlocks when the scene starts.
        Child(root, "Scene").AddComponent<Mgr_MS>();
        Child(root, "Logo").AddComponent<LogoEvent>()._LevelName = "Title";
        root.SetActive(true);
        // App is an object of its own, so only it is kept when Title is loaded.
        new GameObject("App").AddComponent<App>();

        Run(7f);
        Print("touch the screen");
        Engine.Tap(null, new Vector2(512, 384));
        Run(1.5f);
        Print("press the title's button");
        Title title = Object.FindObjectOfType<Title>();
        Engine.Press(title._Button, new Vector2(512, 200));
        Engine.Release(title._Button, new Vector2(512, 200));
        Flush();
        Run(1.5f);
        Print("now in " + Application.loadedLevelName);
    }

    static void BuildTitle()
    {
        GameObject root = new GameObject("Title scene");
        root.SetActive(false);
        Child(root, "Scene").AddComponent<Mgr_MS>();
        Title title = Child(root, "Title").AddComponent<Title>();
        title._Button = Child(root, "Button");
        title._English = Child(root, "English");
        title._Chinese = Child(root, "Chinese");
        title._Wheels = new[] { Child(root, "Wheel") };
        title._LevelName = "HomePage";
        root.SetActive(true);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds / Time.fixedDeltaTime); i++)
        {
            Engine.Step();
            Flush();
        }
    }

    static void Flush()
    {
        for (; s_Printed < Engine.Log.Count; s_Printed++)
            System.Console.WriteLine("{0,6:F2} s  {1}", Time.time, Engine.Log[s_Printed]);
    }

    static void Print(string what) { System.Console.WriteLine("{0,6:F2} s  -- {1}", Time.time, what); }
}

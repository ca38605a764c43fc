// The host program: it does the engine's part that Unity does for the game's scripts, and no more. It
// creates the objects of the menu scene (0) and the game scene (1) with their fields set as the scene
// files set them, registers the two scenes, loads scene 0 and runs frames through the UnityEngine
// stand-in, taking one command a line from standard input:
//   wait SECONDS      runs frames for that much game time
//   click NAME [N]    presses the Nth button of that name (the first without N)
//   show              prints each active object with its text, image and position
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A UI button: a click calls the handler that the scene wires to it, with its argument if any.</summary>
public class Button : MonoBehaviour
{
    public Component target;
    public string handler;
    public string argument;

    public void press()
    {
        try { target.GetType().GetMethod(handler).Invoke(target, argument == null ? null : new object[] { argument }); }
        catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
    }
}

public static class Program
{
    /// <summary>Where the game's list, icons and paid ids are served; http_proxy leads there.</summary>
    public const string server = "http://games.example/";
    public const string appName = "DinoHunter";

    public static void Main()
    {
        Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName);
        Directory.CreateDirectory(Application.persistentDataPath);
        register();
        Engine.load(0);
        for (string line; (line = Console.ReadLine()) != null;)
            command(line);
    }

    public static void register()
    {
        Engine.scenes[0] = menu;
        Engine.scenes[1] = game;
    }

    public static void command(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            Engine.run(seconds);
        else if (words[0] == "click" && (words.Length == 2 || words.Length == 3 && int.TryParse(words[2], out int _)))
        {
            int n = words.Length == 3 ? int.Parse(words[2]) : 1;
            Button button = Engine.objects.Where(o => o.name == words[1] && o.activeInHierarchy).Select(o => o.GetComponent<Button>()).Where(b => b != null).ElementAtOrDefault(n - 1);
            if (button == null) Console.WriteLine("No button " + string.Join(" ", words.Skip(1)) + " here");
            else button.press();
        }
        else if (words[0] == "show")
            foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy))
            {
                Text text = o.GetComponent<Text>();
                Image image = o.GetComponent<Image>();
                Console.WriteLine(o.name
                    + (text != null ? " text \"" + text.text + "\"" : "")
                    + (image != null ? " image alpha " + Math.Min(1, image.color.a) + (image.sprite != null ? " sprite " + image.sprite.texture.name : "") : "")
                    + " at " + o.transform.position);
            }
        else
            Console.WriteLine("Unknown command: " + line);
    }

    static GameObject add(string name, GameObject parent, float x, float y, bool prefab = false)
    {
        var o = new GameObject(name, prefab);
        o.transform.SetParent(parent?.transform, false);
        o.transform.localPosition = new Vector3(x, y, 0);
        return o;
    }

    static T add<T>(string name, GameObject parent, float x, float y, bool prefab = false) where T : Component, new()
    {
        return add(name, parent, x, y, prefab).AddComponent<T>();
    }

    static Button button(GameObject o, Component target, string handler, string argument = null)
    {
        Button b = o.AddComponent<Button>();
        b.target = target;
        b.handler = handler;
        b.argument = argument;
        return b;
    }

    static void menu()
    {
        AdManager adManager = add<AdManager>("AdManager", null, 0, 0);
        Engine.set(adManager, "gameMode", GameMode.test);
        Engine.set(adManager, "targetAge", TargetAge.age12);
        Engine.set(adManager, "interstitialMode", InterstitialMode.onStart);
        Engine.set(adManager, "bannerMode", BannerMode.Banner);
        Engine.set(adManager, "bannerPosition", BannerPosition.top);
        Engine.set(adManager, "androidGameIdUnity", "1234567");
        Engine.set(adManager, "myPlacementId", "video");

        GameObject canvas = add("Canvas", null, 0, 0);
        Main main = canvas.AddComponent<Main>();
        main.logText = add<Text>("logText", canvas, 640, 100);
        button(add("btnPlay", canvas, 640, 300), main, "OnClick");

        GameObject loading = add("Loading", canvas, 0, 0);
        LoadingController loadingController = loading.AddComponent<LoadingController>();
        Engine.set(loadingController, "text", add<Text>("textLoading", loading, 640, 360));
        Engine.set(loadingController, "loadingMode", LoadingMode.loadingStart);

        GameObject web = add("WebDBHelper", null, 0, 0);
        WebDBHelper webDBHelper = web.AddComponent<WebDBHelper>();
        InternetChecker internetChecker = web.AddComponent<InternetChecker>();
        Engine.set(webDBHelper, "gameType", GameType.dinosaur);
        Engine.set(webDBHelper, "dbHelper", web.AddComponent<DBHelper>());
        Engine.set(webDBHelper, "internetChecker", internetChecker);
        webDBHelper.androidDinoUrl = server + "dino.json";
        webDBHelper.androidPaidUrl = server + "paid/";
        webDBHelper.appName = appName;

        GameObject moreGames = add("MoreGames", canvas, 0, 0);
        MoreGamesController controller = moreGames.AddComponent<MoreGamesController>();
        Engine.set(controller, "gameType", GameType.dinosaur);
        Engine.set(controller, "webDBHelper", webDBHelper);
        Engine.set(controller, "internetChecker", internetChecker);
        controller.appName = appName;
        GameObject panel = add("panelMoreGames", moreGames, 290, 520);
        controller.parent = panel.transform;
        controller.btnLeft = add<Image>("btnLeft", panel, -40, 0).transform;
        controller.btnRight = add<Image>("btnRight", panel, 740, 0).transform;
        button(controller.btnLeft.gameObject, controller, "OnClickedBtnLeft");
        button(controller.btnRight.gameObject, controller, "OnClickedBtnRight");
        GameObject scrollView = add("scrollView", moreGames, 290, 520);
        scrollView.AddComponent<RectTransform>().rect = new Rect(0, 0, 700, 149);
        scrollView.AddComponent<ScrollRect>();
        controller.scrollView = scrollView.transform;
        controller.container = add("container", scrollView, 0, 0).transform;
        button(add("btnAdFree", moreGames, 1180, 650), controller, "OnClickedAdFree");

        var item = new GameObject("btnLink", true);
        item.AddComponent<RectTransform>().rect = new Rect(0, 0, 215, 149);
        BtnGameLinkController link = item.AddComponent<BtnGameLinkController>();
        Engine.set(link, "image", add<Image>("icon", item, 0, 0, true));
        Engine.set(link, "text", add<Text>("title", item, 0, -90, true));
        button(item, link, "OnClicked");
        controller.listItem = item;
    }

    static void game()
    {
        GameObject top = add("topStuffs", null, 640, 720);
        GameManager gameManager = add<GameManager>("GameManager", null, 0, 0);
        gameManager.textTimeLeft = add<Text>("textTimeLeft", top, -80, -40);
        gameManager.textScore = add<Text>("textScore", top, 80, -40);
        Engine.set(gameManager, "topStuffs", top);
        Engine.set(gameManager, "adTime", 30);
        button(add("Pause", top, 560, -40), gameManager, "PauseGame");
        button(add("play", top, 560, -40), gameManager, "PauseGame");

        // setBgTop moves the background and each button by itself, so they stand side by side
        gameManager.bgDinoBtns = add("bgDinoBtns", null, 640, 60).transform;
        var buttons = new Transform[9];
        string[] species = { "ovi", "tric", "rap", "spino" };
        for (int i = 1; i <= 4; i++)
        {
            GameObject dino = add(species[i - 1], null, i * 10, 0);
            dino.tag = i == 1 ? "Player" : "Dino" + i;
            if (i == 1) dino.AddComponent<ovi_cs>();
            else if (i == 2) dino.AddComponent<tric_cs>();
            else if (i == 3) dino.AddComponent<rap_cs>();
            else dino.AddComponent<spino_cs>();
            buttons[i * 2 - 1] = button(add<Image>("btnDino" + i, null, 640 + (i - 2.5f) * 120, 60).gameObject, gameManager, "switchPlayer", "Dino" + i).transform;
            buttons[i * 2] = add<Image>("btnDino" + i + "Sel", null, 640 + (i - 2.5f) * 120, 60).transform;
            buttons[i * 2].gameObject.tag = "DinoBtnSel";
        }
        gameManager.btnAnky = buttons[1];
        gameManager.btnAnkySel = buttons[2];
        gameManager.btnTric = buttons[3];
        gameManager.btnTricSel = buttons[4];
        gameManager.btnRex = buttons[5];
        gameManager.btnRexSel = buttons[6];
        gameManager.btnBrach = buttons[7];
        gameManager.btnBrachSel = buttons[8];

        var enemy = new GameObject("Enemy", true);
        EnemyManager enemyManager = add<EnemyManager>("EnemyManager", null, 0, 0);
        enemyManager.gameManager = gameManager;
        enemyManager.enemies = new[] { enemy };
        enemyManager.spawnPoints = new[] { 0, 90, 225 }.Select(heading =>
        {
            Transform point = add("SpawnPoint", null, heading, 0).transform;
            point.rotation = Quaternion.Euler(0, heading, 0);
            return point;
        }).ToArray();

        GameObject camera = add("Main Camera", null, 0, 5);
        camera.AddComponent<Camera>();
        button(add("btnCamera", null, 1200, 60), camera.AddComponent<cam_cs>(), "toggleCamera");
    }
}

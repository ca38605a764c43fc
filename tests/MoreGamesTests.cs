/*
 * Builds the more-games panel from the link list the local web server serves, then checks the
 * stored rows, the icon files, the buttons with their icons, the arrow paging and DBHelper's own
 * database. Files are written under Application.persistentDataPath, and reload keeps that path
 * across World.reset so a second load finds the first load's database and icons. serverWith and
 * entry make custom server folders whose icon downloads fail.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MoreGamesTests
{
    static readonly string[] links = { "Ocean Puzzle", "Space Kids", "Farm Friends", "Robot Racers", "Candy Castle" };

    /// <summary>
    /// Each link button's icon texture name in build order, or null where no sprite was set.
    /// </summary>
    static string[] buttons() => Engine.objects.Where(o => o.name == "btnLink(Clone)").Select(o => o.transform.Find("icon").GetComponent<Image>().sprite?.texture.name).ToArray();

    static string[] rows()
    {
        DBHelper db = new GameObject("db").AddComponent<DBHelper>();
        db.connectDB();
        string[] names = db.getLinkList().Select(l => l.getAppName()).ToArray();
        db.closeDB();
        return names;
    }

    /// <summary>The menu loaded again on the same device, with the server's folder at that time.</summary>
    static void reload(string serverFolder)
    {
        // World.reset changes persistentDataPath, so it is saved and restored to keep the first
        // load's files.
        string persistent = Application.persistentDataPath;
        World.reset();
        Application.persistentDataPath = persistent;
        World.server.folder = serverFolder;
        Engine.load(0);
        Engine.run(1);
    }

    /// <summary>A server folder whose link list is this JSON.</summary>
    static string serverWith(string json)
    {
        // Only dino.json is written, so any icon path asked of this folder gets 404.
        string folder = Path.Combine(Application.persistentDataPath, "server");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "dino.json"), json);
        return folder;
    }

    /// <summary>
    /// The web server ignores the host, and the default icon path matches no file, so its download
    /// fails.
    /// </summary>
    static string entry(string name, string icon = "http://games.example/icons/none.png") =>
        "{\"name\":\"" + name + "\",\"url\":\"com.example." + name + "\",\"icon_url\":\"" + icon + "\"}";

    [Fact]
    public void TheListIconsButtonsAndRowsComeFromTheServerWithoutThisGame()
    {
        World.menu();
        Engine.run(0.5f);

        WebDBHelper helper = Object.FindObjectOfType<WebDBHelper>();
        helper.getPaidUrl();
        Engine.run(0.1f);
        Assert.Equal(links, helper.getLinkList().Select(l => l.getAppName()));
        foreach (string name in links)
        {
            var icon = new Texture2D(2, 2);
            // Each icon is saved as a 215 by 149 PNG under its app name; DinoHunter gets none
            // because the list leaves it out.
            Assert.True(icon.LoadImage(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, name + ".png"))));
            Assert.Equal((215, 149), (icon.width, icon.height));
        }
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "DinoHunter.png")));
        Assert.Equal(links, buttons());
        Assert.True(World.find("scrollView").activeInHierarchy);
        Assert.True(World.find("panelMoreGames").activeInHierarchy);
        Assert.Equal(links, rows());

        Program.command("click btnLink(Clone) 2");
        Program.command("click btnAdFree");
        // The second clone opens its store page and btnAdFree opens the paid version.
        Assert.Contains("OpenURL market://details?id=com.example.spacekids\nOpenURL market://details?id=com.example.dinohunter.paid", World.log.ToString());
    }

    [Fact]
    public void ASecondLoadAddsOnlyTheNewAppsAndBuildsEveryButton()
    {
        World.menu();
        Engine.run(0.5f);
        string json = File.ReadAllText(Path.Combine(World.web, "dino.json"));

        // The JSON is cut at its last ']' to add two entries with failing icons; the five old rows
        // are not stored twice, and the two new buttons have no icon.
        reload(serverWith(json.Substring(0, json.LastIndexOf(']')) + "," + entry("New1") + "," + entry("New2") + "]}"));

        Assert.Equal(links.Concat(new string[] { null, null }), buttons());
        Assert.Equal(links.Concat(new[] { "New1", "New2" }), rows());
    }

    [Fact]
    public void AnEntryWithoutIconIsSkippedLikeAFailedDownload()
    {
        World.reset();
        World.server.folder = serverWith("{\"list\":[" + entry("NoIcon", "") + "," + entry("Broken") + "]}");
        Engine.load(0);
        Engine.run(1);

        // An empty icon_url ends like a failed download: loading completes, both rows are stored,
        // and neither button gets an icon.
        Assert.True(Object.FindObjectOfType<WebDBHelper>().isloadComplete());
        Assert.Equal(new string[] { null, null }, buttons());
        Assert.Equal(new[] { "NoIcon", "Broken" }, rows());
    }

    [Fact]
    public void AKidsListIsReadWithTheSameKeys()
    {
        World.reset();
        Engine.load(0);
        WebDBHelper helper = Object.FindObjectOfType<WebDBHelper>();
        // gameType is set before any frame, so the kids list is the one fetched.
        Engine.set(helper, "gameType", GameType.kids);
        Engine.run(1);

        Assert.Equal(links, helper.getLinkList().Select(l => l.getAppName()));
        Assert.Equal(links, buttons());
    }

    [Fact]
    public void TheArrowsPageTheListByWholeItemsWithinItsEnds()
    {
        World.menu();
        Engine.run(0.5f);
        reload(World.web);
        Assert.Equal(links, buttons());
        Transform container = World.find("container").transform;
        // Each click moves the container one 215-wide item, clamped to [end, start]. With start 0
        // and end -375, the second right click stops at -375 instead of -430, and the left clicks
        // give -160 and then 0.
        float start = container.position.x, end = start - 5 * 215 + 700;

        Program.command("click btnRight");
        Engine.run(0.2f);
        // At 0.2 seconds the move is still under way; by 0.5 seconds it is done.
        Assert.InRange(container.position.x, start - 214, start - 1);
        Engine.run(0.3f);
        Assert.Equal(start - 215, container.position.x);
        Program.command("click btnRight");
        Engine.run(0.5f);
        Assert.Equal(end, container.position.x);
        Program.command("click btnRight");
        Engine.run(0.5f);
        Assert.Equal(end, container.position.x);
        Program.command("click btnLeft");
        Engine.run(0.5f);
        Assert.Equal(end + 215, container.position.x);
        Program.command("click btnLeft");
        Engine.run(0.5f);
        Assert.Equal(start, container.position.x);
    }

    [Fact]
    public void TheLinkDatabaseIsSeededAndStoresReadsAndDeletesRows()
    {
        World.reset();
        DBHelper db = new GameObject("db").AddComponent<DBHelper>();
        db.connectDB();
        Assert.Equal(ConnectionStatus.connected, db.isDBUsing());
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "BelnenorDB.db")));
        Assert.Equal(0, db.rowCheck());

        // Quotes and SQL text are stored as given, and a null icon URL reads back as "".
        db.addLinkInfoToList("Rex's \"Run\"); DROP TABLE LinkList; --", "com.example.rex", null);
        db.addLinkInfoToList("Tric", "com.example.tric", "http://games.example/tric.png");
        Assert.Equal(2, db.rowCheck());
        LinkInfo rex = db.getLinkList()[0];
        Assert.Equal(("Rex's \"Run\"); DROP TABLE LinkList; --", "com.example.rex", ""), (rex.getAppName(), rex.getUrl(), rex.getIconUrl()));

        db.deleteRows("LinkList");
        Assert.Equal(0, db.rowCheck());
        db.closeDB();
        Assert.Equal(ConnectionStatus.notConnected, db.isDBUsing());
    }

    [Fact]
    public void WithoutTheSeedTheDatabaseStaysClosed()
    {
        World.reset();
        // This folder holds no seed database file, so connectDB leaves the database closed.
        Application.streamingAssetsPath = Application.persistentDataPath;
        DBHelper db = new GameObject("db").AddComponent<DBHelper>();
        db.connectDB();
        Assert.Equal(ConnectionStatus.notConnected, db.isDBUsing());
    }

    [Fact]
    public void DestroyingTheWebHelperClosesAnOpenDatabase()
    {
        World.menu();
        WebDBHelper helper = Object.FindObjectOfType<WebDBHelper>();
        DBHelper db = helper.GetComponent<DBHelper>();
        db.connectDB();
        // destroyObject closes the open database and removes the WebDBHelper object.
        helper.destroyObject();
        Assert.Equal(ConnectionStatus.notConnected, db.isDBUsing());
        Assert.Null(GameObject.Find("WebDBHelper"));
    }
}

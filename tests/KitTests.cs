/*
 * Tests kit data: building a level from a .kit bundle, the search match, square cropping of
 * textures, the catalogue sync of the Kits screen, and opening a kit from its card. Bundles are
 * written with Game.WriteBundle at the kit's AssetBundlePath. The screen tests load the Kits scene
 * through VisitKits, which steps frames until there is a card for every saved kit and a catalogue
 * timestamp has been saved. The sync tests expect the server's catalogue to differ between the
 * first and second visit.
 */
using System.IO;
using System.Linq;
using BayatGames.SaveGameFree;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class KitTests
{
    /// <summary>
    /// The three tiles are listed out of time order: beat 2 first, then two on beat 1 at positions
    /// 4 and 0.
    /// </summary>
    const string Tiles = "{\"tiles\":[{\"column\":1,\"beat\":2,\"position\":0},{\"column\":0,\"beat\":1,\"position\":4},{\"column\":2,\"beat\":1,\"position\":0}]}";

    static Kit KitWithTiles(int id)
    {
        var kit = new Kit { Id = id, Name = "Test", BPM = 120, Coins = 3 };
        Game.WriteBundle(kit.AssetBundlePath, Tiles, 2);
        return kit;
    }

    [Fact]
    public void LevelDataTimesTilesFromBpmAndBeatAndAddsCoinsOnFreeSlots()
    {
        Game.Reset();
        Game.Build<IAPManager>();
        var data = KitWithTiles(9001).LoadLevelData();

        var tiles = data.tiles.Where(x => !x.isCoin).ToList();
        // At 120 BPM a beat lasts 0.5 s; the expected times 0, 0.25 and 0.5 fit beat 1 starting at
        // 0 and position 4 lying half a beat in.
        Assert.Equal(new[] { 0f, 0.25f, 0.5f }, tiles.Select(x => x.time));
        // Coins are merged into the same time order as the tiles.
        Assert.Equal(data.tiles.OrderBy(x => x.time).Select(x => x.time), data.tiles.Select(x => x.time));

        var coins = data.tiles.Where(x => x.isCoin).ToList();
        Assert.InRange(coins.Count, 1, 2);
        // Each coin sits on its own beat, on no tile's slot, and in a column from 0 to 2.
        Assert.Equal(coins.Count, coins.Select(x => x.beat).Distinct().Count());
        Assert.All(coins, c => Assert.DoesNotContain(tiles, t => t.beat == c.beat && t.column == c.column && t.position == c.position));
        Assert.All(coins, c => Assert.InRange(c.column, 0, 2));
    }

    [Fact]
    public void LevelDataHasNoCoinsForSubscribers()
    {
        Game.Reset();
        Game.Build<IAPManager>();
        PlayerPrefs.SetInt("active_subscription", 1);

        Assert.DoesNotContain(KitWithTiles(9002).LoadLevelData().tiles, x => x.isCoin);
    }

    [Fact]
    public void SearchCompareIgnoresCaseAndDiacritics()
    {
        // Matching ignores accents and case but needs the query as one run of text, so "mare"
        // fails; an empty query matches anything.
        Assert.True("Café Del Mar".SearchCompare("cafe del"));
        Assert.True("Ação".SearchCompare("ACAO"));
        Assert.False("Café Del Mar".SearchCompare("mare"));
        Assert.True("anything".SearchCompare(""));
    }

    [Fact]
    public void ResizeAsRectCropsTheCentreSquareAndScalesIt()
    {
        var texture = new Texture2D(6, 4);
        var pixels = new Color[24];
        // Pixel i sits at column i % 6 and row i / 6, and stores red = column / 10 and green = row
        // / 10.
        for (int i = 0; i < 24; i++) pixels[i] = new Color(i % 6 / 10f, i / 6 / 10f, 0);
        texture.SetPixels(pixels);

        // The centre 4 × 4 square spans columns 1 to 4. Halved to 2 × 2, the expected colours show
        // output (0,0) reading column 1, row 0, and output (1,1) reading column 3, row 2.
        var resized = texture.ResizeAsRect(2);

        Assert.Equal(2, resized.width);
        Assert.Equal(new Color(0.1f, 0, 0), resized.GetPixel(0, 0));
        Assert.Equal(new Color(0.3f, 0.2f, 0), resized.GetPixel(1, 1));
    }

    /// <summary>
    /// Each saved kit as "id:music title", in saved order.
    /// </summary>
    static string[] SavedKits() { return KitsDataContainer.Instance.Data.Kits.Select(k => k.Id + ":" + k.MusicTitle).ToArray(); }

    static void VisitKits()
    {
        SceneManager.LoadScene("Kits");
        Game.Frames(2);
        Game.WaitFor(() => Object.FindObjectsOfType<KitCard>().Length == KitsDataContainer.Instance.Data.Kits.Count && KitsDataContainer.Instance.Data.Timestamp > 0);
        Host.Wait(0.3f);
    }

    [Fact]
    public void CatalogueSyncDownloadsUpdatesDeletesAndSavesEncrypted()
    {
        Game.Boot();
        using var server = Game.StartServer();
        VisitKits();
        Assert.Equal(new[] { "1:Warm Up", "2:Overtake", "3:Glow", "4:Rewind" }, SavedKits());
        Assert.Equal(1, KitsDataContainer.Instance.Data.Timestamp);
        var card = Object.FindObjectsOfType<KitCard>().First(c => c.kit.Id == 3);
        Assert.Equal("PREMIUM", card.priceLabel.text);
        Assert.True(card.premiumContainer.activeSelf && card.lockedContainer.activeSelf);

        // The second visit syncs to timestamp 2, in which kit 2 is renamed and kit 4 removed.
        VisitKits();
        Game.WaitFor(() => KitsDataContainer.Instance.Data.Timestamp == 2);
        Assert.Equal(new[] { "1:Warm Up", "2:Overtake (Remix)", "3:Glow" }, SavedKits());
        Assert.Equal(3, Object.FindObjectsOfType<KitCard>().Length);
        // Deleting a kit that is no longer saved leaves the other three in place.
        KitsDataContainer.Instance.ProcessKit(new Kit { Id = 4, ShouldDelete = true }, false);
        Assert.Equal(3, SavedKits().Length);

        // kits.dat on disk holds no plain title, yet Load reads the same kits back from it.
        Assert.DoesNotContain("Glow", File.ReadAllText(Path.Combine(Application.persistentDataPath, "kits.dat")));
        KitsDataContainer.Instance.Load();
        Assert.Equal(new[] { "1:Warm Up", "2:Overtake (Remix)", "3:Glow" }, SavedKits());
    }

    [Fact]
    public void SavedKitsStayWhenTheServerIsDown()
    {
        Game.Boot();
        // No server is started; the saved kit and a timestamp above 0 let VisitKits finish.
        KitsDataContainer.Instance.Data.Kits.Add(new Kit { Id = 5, Name = "Offline", MusicTitle = "Saved" });
        KitsDataContainer.Instance.Data.Timestamp = 3;
        VisitKits();
        Assert.Equal(new[] { "5:Saved" }, SavedKits());
        Assert.Equal("Kit Offline", Object.FindObjectOfType<KitCard>().name);
    }

    [Fact]
    public void SelectingACardDownloadsTheKitAndOpensMusicPreviewOrShowsTheFailure()
    {
        Game.Boot();
        using var server = Game.StartServer();
        // Kit 99 is unknown to the server, so its download fails.
        KitsDataContainer.Instance.Data.Kits.Add(new Kit { Id = 99, Name = "Ghost", Order = 9 });
        VisitKits();

        Host.Command("tap Kit Ghost");
        Game.WaitFor(() => AlertManager.Instance.alert.activeSelf);
        Assert.Equal("Download failed", AlertManager.Instance.titleLabel.text);
        Assert.False(LoadingController.Instance.IsLoading);
        Host.Command("tap AlertNo");

        // A second visit: the card is tapped in the first frame, while the sync runs; both answers come in before the next frame.
        SceneManager.LoadScene("Kits");
        Game.Frames(1);
        Host.Command("tap Kit First Steps");
        // The sync has not finished yet: the timestamp is still the one from the first visit.
        Assert.Equal(1, KitsDataContainer.Instance.Data.Timestamp);
        Assert.Equal("Downloading kit...", LoadingController.Instance.canvas.text.text);
        System.Threading.Thread.Sleep(500);
        Game.WaitFor(() => SceneManager.GetActiveScene().name == "MusicPreview");
        Assert.Equal(2, KitsDataContainer.Instance.Data.Timestamp);
        Assert.False(LoadingController.Instance.canvas.gameObject.activeSelf);
        Assert.Equal(1, MainManager.Instance.CurrentKit.Id);
        Assert.True(MainManager.Instance.CurrentKit.IsDownloaded);

        var preview = Object.FindObjectOfType<MusicPreviewSlider>();
        Game.WaitFor(() => preview.IsInteractable);
        Host.Command("slide PreviewSlider 0.5");
        Host.Command("tap Preview");
        // After a second of playback from the middle, the slider has moved past 0.5; a second tap
        // stops playback and rewinds the slider to 0.
        Host.Wait(1, false);
        Assert.True(preview.slider.value > 0.5f);
        Host.Command("tap Preview");
        Assert.Equal(0, preview.slider.value);
    }
}

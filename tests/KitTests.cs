using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class KitTests
{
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
        Assert.Equal(new[] { 0f, 0.25f, 0.5f }, tiles.Select(x => x.time));
        Assert.Equal(data.tiles.OrderBy(x => x.time).Select(x => x.time), data.tiles.Select(x => x.time));

        var coins = data.tiles.Where(x => x.isCoin).ToList();
        Assert.InRange(coins.Count, 1, 2);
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
        for (int i = 0; i < 24; i++) pixels[i] = new Color(i % 6 / 10f, i / 6 / 10f, 0);
        texture.SetPixels(pixels);

        var resized = texture.ResizeAsRect(2);

        Assert.Equal(2, resized.width);
        Assert.Equal(new Color(0.1f, 0, 0), resized.GetPixel(0, 0));
        Assert.Equal(new Color(0.3f, 0.2f, 0), resized.GetPixel(1, 1));
    }
}

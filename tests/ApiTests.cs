/*
 * Runs the game's API coroutines and screens against a fresh backend from Game.StartServer, whose
 * address the game reads from GAME_SERVER_URL. Run hosts a coroutine on a throwaway Runner object
 * and steps frames through Game.WaitFor until a done flag is set, so each API call has finished
 * before the next line. Login builds on Run to return a token, or null. The tests assert
 * registration with a picture, the status codes of refused requests, the offline score queue, and
 * the register, login, logout and account screens driven by Host commands.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class ApiTests
{
    // Runs an API coroutine on a host object until it ends.
    class Runner : MonoBehaviour { }

    /// <summary>
    /// The flag is set only after the whole routine has run; Game.WaitFor allows 10 seconds of
    /// frames and fails the test if it is still false.
    /// </summary>
    static void Run(IEnumerator routine)
    {
        bool done = false;
        Game.Build<Runner>().GetComponent<Runner>().StartCoroutine(Then(routine, () => done = true));
        Game.WaitFor(() => done);
    }

    /// <summary>
    /// Yielding the routine runs it as a nested coroutine, so action runs after the routine's last
    /// step rather than after its first yield.
    /// </summary>
    static IEnumerator Then(IEnumerator routine, System.Action action)
    {
        yield return routine;
        action();
    }

    /// <summary>
    /// Returns null unless the success callback ran and stored the token.
    /// </summary>
    static string Login(string email, string password)
    {
        string token = null;
        Run(API.LoginWithEmail(email, password, r => token = r.id));
        return token;
    }

    [Fact]
    public void RegisterWithAPictureUploadsItAndPutsTheEarlierTokenBack()
    {
        Game.Reset();
        using var server = Game.StartServer();
        APIBase.saveAppToken("earlier-token");
        var picture = new Texture2D(8, 6);
        // 48 is 8 × 6, one default colour per pixel.
        picture.SetPixels(new Color[48]);

        RegistrationResult result = null;
        Run(API.Register("Ana", "ana@example.com", "secret", picture, r => result = r));

        Assert.True(result.imageUploaded);
        Assert.Equal("earlier-token", APIBase.getAppToken());
        APIBase.saveAppToken(Login("ana@example.com", "secret"));
        UserData user = null;
        Run(API.GetUserData(u => user = u));
        Assert.Equal("Ana", user.name);
        Assert.True(BackendServer.HasUpload(user.imageUrl));
    }

    [Fact]
    public void RegisterLoginAndPurchaseErrorsComeBackAsLoopBackErrors()
    {
        Game.Reset();
        using var server = Game.StartServer();
        Run(API.Register("Ana", "ana@example.com", "secret", null, r => { }));

        APIError error = null;
        // Registering an email that is already taken is refused with 422, and so is an empty email
        // below.
        Run(API.Register("Other", "ana@example.com", "x", null, r => { }, e => error = e));
        Assert.Equal(422, error.statusCode);

        error = null;
        Run(API.Register("Blank", "", "violet-42", null, r => { }, e => error = e));
        Assert.Equal(422, error.statusCode);

        Assert.NotNull(Login("ana@example.com", "secret"));
        error = null;
        // A null success callback is passed because only the error path is expected.
        Run(API.LoginWithEmail("ana@example.com", "wrong", null, e => error = e));
        Assert.Equal(401, error.statusCode);
        error = null;
        Run(API.LoginWithEmail("", "violet-42", null, e => error = e));
        Assert.Equal(401, error.statusCode);

        // A body the backend cannot read is answered with a 400, and it keeps serving.
        APIBase.saveAppToken(Login("ana@example.com", "secret"));
        Run(API.PostIAPAndroidPurchase("not json", u => { }, e => error = e));
        Assert.Equal(400, error.statusCode);
        Assert.NotNull(Login("ana@example.com", "secret"));
    }

    [Fact]
    public void ScoresSentWhileTheServerIsDownAreSentInOrderWithTheNextOne()
    {
        Game.Reset();
        using var server = Game.StartServer();
        Run(API.Register("Ana", "ana@example.com", "secret", null, r => { }));
        APIBase.saveAppToken(Login("ana@example.com", "secret"));
        // Kept so the game can be pointed back at the test server after the outage.
        string url = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL");

        // Nothing listens on port 1 of the loopback, so this send cannot connect and the server
        // records nothing.
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1");
        Run(API.SendScore(7, 100, 0.5f));
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        Assert.Empty(BackendServer.Scores(7));

        // The next score sent while the server is up carries the held one ahead of it, giving 100
        // then 200.
        Run(API.SendScore(7, 200, 0.9f));
        Assert.Equal(new[] { 100, 200 }, BackendServer.Scores(7));

        // A score the server refuses (a stale token) leaves the queue: the next ones still go.
        APIBase.saveAppToken("stale-token");
        Run(API.SendScore(7, 300, 0.9f));
        APIBase.saveAppToken(Login("ana@example.com", "secret"));
        Run(API.SendScore(7, 400, 0.9f));
        Run(API.SendScore(7, 500, 0.9f));
        Assert.Equal(new[] { 100, 200, 400, 500 }, BackendServer.Scores(7));
    }

    [Fact]
    public void RegisterScreenShowsSuccessThenUserExists()
    {
        Game.Boot();
        using var server = Game.StartServer();
        // The first pass registers Ana; the second, with the same details, is answered "User
        // exists". Tapping AlertNo closes the alert so the next pass can wait for it to open
        // again.
        for (int i = 0; i < 2; i++)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Register");
            Game.Frames(2);
            Host.Command("type Name Ana");
            Host.Command("type Email ana@example.com");
            Host.Command("type Password secret");
            Host.Command("tap RegisterButton");
            Game.WaitFor(() => AlertManager.Instance.alert.activeSelf);
            Assert.Equal(i == 0 ? "Welcome!" : "User exists", AlertManager.Instance.titleLabel.text);
            Host.Command("tap AlertNo");
        }
    }

    [Fact]
    public void TheCoinsAlertOpensALoginThatSavesTheTokenAndSettingsLogsOut()
    {
        Game.Boot();
        using var server = Game.StartServer();
        Run(API.Register("Nora", "nora@example.com", "tide-77", null, r => { }));
        UnityEngine.SceneManagement.SceneManager.LoadScene("Kits");
        Game.Frames(2);
        Host.Command("tap CoinsPackButton");
        Host.Command("tap AlertYes");
        Game.Frames(2);
        Host.Command("type Email nora@example.com");
        Host.Command("type Password wrong");
        Host.Command("tap LoginButton");
        Game.WaitFor(() => AlertManager.Instance.alert.activeSelf);
        Assert.Equal("Login failed", AlertManager.Instance.titleLabel.text);
        // A failed login saves no token.
        Assert.Null(APIBase.getAppToken());

        Host.Command("tap AlertNo");
        Host.Command("type Password tide-77");
        // Standard output is captured during the login because the analytics line is written
        // there.
        string output = Game.Console(() => {
            Host.Command("tap LoginButton");
            Game.WaitFor(() => SceneNavigation.CurrentScene == "Kits");
        });
        Assert.Contains("ANALYTICS: login_with_mail", output);
        Assert.True(LoginManager.Instance.IsLoggedIn);

        UnityEngine.SceneManagement.SceneManager.LoadScene("Settings");
        Game.Frames(2);
        Assert.Contains("ANALYTICS: logout", Game.Console(() => Host.Command("tap Logout")));
        Assert.False(LoginManager.Instance.IsLoggedIn);
    }

    [Fact]
    public void AccountJobsRunAgainstTheBackend()
    {
        Game.Boot();
        using var server = Game.StartServer();
        APITokenResult facebook = null;
        Run(API.FacebookLoginWithToken("fb-token", r => facebook = r));
        APIBase.saveAppToken(facebook.id);

        bool ok = false, uploaded = false;
        // No user has this email, so the error callback asserts 404 and the success flag stays
        // false.
        Run(API.PostForgotPassword("nobody@example.com", r => ok = r, e => Assert.Equal(404, e.statusCode)));
        Assert.False(ok);
        Run(API.UpdatePicture(new Texture2D(3, 3), r => uploaded = r));
        Assert.True(uploaded);
        UserData user = null;
        Run(API.PatchUserCoins(30, u => user = u));
        Assert.Equal(30, user.coins);
        Run(API.PostIAPAndroidPurchase("{\"productId\":\"com.fendania.spt.coins.50\"}", u => user = u));
        Assert.Equal("Facebook user", user.name);

        PurchaseData purchase = null;
        Run(API.PostPurchase(2, p => purchase = p));
        Assert.Equal(2, purchase.kitId);
        GetKitsData kits = null;
        Run(API.GetKitsList(0, k => kits = k));
        // Kit 2, bought above, is second in the list and is marked as purchased on the server.
        Assert.Equal(new[] { 1, 2, 3, 4 }, kits.kits.Select(k => k.Id));
        Assert.True(kits.kits[1].IsPurchasedRemote);

        Run(API.SendScore(1, 120, 0.8f));
        RankingData global = null, friends = null;
        Run(API.GetGlobalRanking(1, r => global = r));
        Run(API.GetFriendsRanking(1, r => friends = r));
        Assert.Equal(120, global.scores.Single().score);
        Assert.Equal("Facebook user", friends.scores.Single().name);

        // After a restart on the same device, the saved purchase of kit 2 is loaded again.
        Game.Restart();
        Game.WaitFor(() => PurchasesDataContainer.Instance != null && PurchasesDataContainer.Instance.HasPurchasedKit(2));
    }
}

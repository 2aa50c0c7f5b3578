// Level 0: the splash, the daily ad and the login against the server stand-in.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("app")]
public class Level0Tests
{
    private readonly ServerFixture server;
    public Level0Tests(ServerFixture server) { this.server = server; }

    [Fact]
    public void FirstStartShowsTheLoginPanelWithItsErrorHidden()
    {
        // A new Game has its own empty data folder, so this is a first start with no stored login.
        var game = new Game(server).Start();
        Assert.True(game.Shown("loginPanel/usernameField"));
        Assert.True(game.Shown("loginPanel/loginButton"));
        Assert.False(game.Shown("loginPanel/errorText"));
        Assert.False(game.Shown("hide"));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void WrongPasswordShowsTheServersErrorThenTheLoginComesBack()
    {
        var game = new Game(server).Start().LogIn(password: "wrong");
        Assert.True(game.Shown("loginPanel/errorText"));
        Assert.Equal("Username or password is incorrect.", game.Text("loginPanel/errorText"));
        Assert.False(game.Shown("loginPanel/loginButton"));
        game.Do("wait 2.5");
        Assert.False(game.Shown("loginPanel/errorText"));
        Assert.True(game.Shown("loginPanel/loginButton"));
        // A failed login stores nothing; PlayerPrefs.GetString returns an empty string for a key
        // that was never set.
        Assert.Equal(string.Empty, PlayerPrefs.GetString("login_info"));
    }

    [Fact]
    public void EmptyFieldsDoNothing()
    {
        var game = new Game(server).Start().Do("type loginPanel/usernameField demo@example.com", "tap loginPanel/loginButton", "wait 1");
        Assert.True(game.Shown("loginPanel/loginButton"));
        Assert.False(game.Shown("loginPanel/errorText"));
        Assert.DoesNotContain(game.Output, l => l.Contains("login has failed"));
    }

    [Fact]
    public void RightPasswordStoresTheLoginThenTheUnpaidSubscriptionStopsIt()
    {
        var game = new Game(server).Start().LogIn();
        // login_info is stored even though the subscription check then turns the login down, and
        // the app stays on level 0.
        Assert.Contains("\"session_id\"", PlayerPrefs.GetString("login_info"));
        Assert.Equal("Your subscription time has run out.", game.Text("loginPanel/errorText"));
        Assert.True(game.Shown("loginPanel/errorText"));
        Assert.Equal(0, Engine.loadedLevel);
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void NextStartShowsTheAdOnceADayThenLogsInByItself()
    {
        // Start again on the same Game is a new run over the same data folder, because only the
        // constructor picks a folder, so the stored login and the ad's last showing carry over.
        var game = new Game(server).Start().LogIn().Start();
        Assert.True(game.Shown("remoteMessaging"));
        Assert.Equal(16, game.Find("remoteMessaging").renderer.material.mainTexture.width);
        game.Do("tap remoteMessaging");
        Assert.Contains(game.Output, l => l.StartsWith("OpenURL: http") && l.Contains("ads"));
        game.Do("tap remoteMessaging/close", "wait 0.5");
        Assert.False(game.Shown("remoteMessaging"));
        Assert.Equal("Your subscription time has run out.", game.Text("loginPanel/errorText"));

        // A third start on the same day must not show the ad again, and logs in by itself up to
        // the subscription error.
        game.Start().Do("wait 0.5");
        Assert.False(game.Shown("remoteMessaging"));
        Assert.True(game.Shown("loginPanel/errorText"));
        Assert.Equal("Your subscription time has run out.", game.Text("loginPanel/errorText"));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void TheHostPageLogsInWithItsSessionId()
    {
        var first = new Game(server).Start().LogIn();
        string sessionId = first.SessionId();
        // This second Game has a fresh data folder, so login_info is empty until the session id
        // taken from the page URL is looked up.
        var game = new Game(server, "http://player.example/index.html?session_id=" + sessionId).Start();
        // getSessionInfo is called directly; the half-second wait lets its request to the server
        // finish before the checks.
        game.Find("loginPanel").GetComponent<LoginPanelController>().getSessionInfo();
        game.Do("wait 0.5");
        Assert.Equal("Your subscription time has run out.", game.Text("loginPanel/errorText"));
        Assert.Contains("demo@example.com", PlayerPrefs.GetString("login_info"));
    }

    [Fact]
    public void HelpAndSplashControlsOpenTheirUrls()
    {
        var game = new Game(server).Start().Do("tap loginPanel/helpButton", "tap loginPanel/splashButton");
        // Each control must log one "OpenURL: http" line, two in all.
        Assert.Equal(2, game.Output.Count(l => l.StartsWith("OpenURL: http")));
    }

    [Fact]
    public void LogoutEndsTheSessionOnTheServer()
    {
        var game = new Game(server).Start().LogIn();
        var api = game.Find("ClientServerAPI").GetComponent<ClientServerAPI>();
        string sessionId = game.SessionId();
        // After logout the old session id must fail: lastRequestSuccess goes from 1 to 0 and an
        // error text is set.
        api.logout();
        game.Do("wait 0.2");
        Assert.Equal(1, api.lastRequestSuccess);
        api.getSessInfo(sessionId, () => { }, () => { });
        game.Do("wait 0.2");
        Assert.Equal(0, api.lastRequestSuccess);
        Assert.NotEqual(string.Empty, api.error);
    }
}

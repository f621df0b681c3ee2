/*
 * Each test builds a GameBoot, drives frames until a scene or condition is reached, and then
 * checks the game's static managers against the server account. A second login reuses the same
 * GameBoot through Boot(), so the server account and its progress carry over between the two runs.
 * The offline case uses two boots: one with no server and no account, and one where the server is
 * stopped only after an account exists. The version test checks that nothing after the update
 * popup runs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Start-up and login through the game's own classes against the in-process server stand-in.</summary>
public class LoginTests
{
    /// <summary>
    /// Read at each call, so it reports whichever scene is active at the moment of the assertion.
    /// </summary>
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void NewAccountLogsInAndMovesToTheTutorialStage()
    {
        using (var boot = new GameBoot())
        {
            // A new account starts at PvEStageNo 0, so login routes straight to "3.Play" with
            // stage 1 rather than to the lobby.
            Assert.True(boot.RunUntilScene("3.Play"));
            Assert.False(InitManager.LoadLocalFile);
            Assert.Equal(0, AccountManager.CurrentUser.PvEStageNo);
            Assert.Equal(boot.Account.UserId, AccountManager.CurrentUser.UserId);
            Assert.Equal(1, PvEData.Current.stage_no);
            Assert.Equal(PLAY_TYPE.PVE, ZenbeVik.CurrentMode);
        }
    }

    [Fact]
    public void AccountPastStageZeroMovesToTheLobby()
    {
        using (var boot = new GameBoot())
        {
            Assert.True(boot.RunUntilScene("3.Play"));
            // The server account updates asynchronously, so the next line waits up to ten seconds
            // of frames for PveStage to become 1.
            ApiSender.Instance.P_USER_FINISH_PVE_STAGE(1, true, 0, 0, 0, 0, 3, 0);
            Assert.True(boot.RunUntil(() => boot.Account.PveStage == 1, 10f));

            // Start-up runs again against the same server account; now that it is past stage 0,
            // the route is "2.Lobby".
            boot.Boot();
            Assert.True(boot.RunUntilScene("2.Lobby"));
            Assert.Equal(1, AccountManager.CurrentUser.PvEStageNo);
        }
    }

    [Fact]
    public void ServerDownShowsTheConnectionWarningButAKnownAccountProceedsOffline()
    {
        using (var down = new GameBoot(server: false))
        {
            // With no server and no saved account, the game falls back to local files and stays on
            // "1.Login" behind the connection warning.
            Assert.True(down.RunUntil(() => WarningPopup.IsOpen));
            Assert.True(InitManager.LoadLocalFile);
            Assert.Equal(LocalizationData.Get("ERROR_CONNECTION_CREATE_USER"), Object.FindObjectOfType<WarningPopup>().msg.text);
            Assert.Equal("1.Login", Scene);
        }

        using (var boot = new GameBoot())
        {
            Assert.True(boot.RunUntilScene("3.Play"));
            // The server goes down only after the account was created, so the second start-up
            // finds a known account and proceeds without the warning.
            boot.StopServer();
            boot.Boot();
            Assert.True(boot.RunUntilScene("3.Play"));
            Assert.False(WarningPopup.IsOpen);
            Assert.NotEqual(0, AccountManager.CurrentUser.UserId);
        }
    }

    [Fact]
    public void NewerServerVersionOpensTheUpdatePopupAndStopsBeforeLogin()
    {
        using (var boot = new GameBoot(serverVersion: "9.9.9"))
        {
            Assert.True(boot.RunUntil(() => MsgPopup.IsOpen));
            Assert.StartsWith("New Version Available!", Object.FindObjectOfType<MsgPopup>().msg.text);
            // Four more seconds of frames show the popup does not time out into login; the empty
            // account list shows no account was ever created.
            boot.Run(4f);
            Assert.Equal("1.Login", Scene);
            Assert.Empty(boot.Server.Accounts);
        }
    }
}

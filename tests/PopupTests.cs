/*
 * Opens and closes a MsgPopup on a bare GameObject and checks the shared popup counters. Parallel
 * runs are disabled because every test class here shares static game state.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PopupTests
{
    [Fact]
    public void MsgPopupOpensThroughItsStaticOpenAndCallsBackAfterClosing()
    {
        // Clears any objects and counters left by earlier tests so that HASPOPUP starts from a
        // known zero.
        EngineLoop.Reset();
        BasePopup.HASPOPUP = 0; // a new scene's popup tracking, as SceneLoading resets it
        BasePopup.OPENPOPUP.Clear();
        var popup = new GameObject("MsgPopup").AddComponent<MsgPopup>();
        // One frame lets the new popup run its start-up before Open looks it up.
        EngineLoop.RunFrame();
        bool closed = false;

        MsgPopup.Open("ERROR_TITLE_GENERAL", () => closed = true);
        EngineLoop.RunFrame();
        Assert.True(MsgPopup.IsOpen);
        Assert.True(popup.goPopup.activeSelf);
        Assert.Equal(1, BasePopup.HASPOPUP);

        // Calls OnBackPressed by name, the same way a back key would, which closes the popup and
        // fires the callback.
        popup.SendMessage("OnBackPressed");
        EngineLoop.RunFrame();
        Assert.True(closed);
        Assert.False(MsgPopup.IsOpen);
        Assert.Equal(0, BasePopup.HASPOPUP);
    }
}

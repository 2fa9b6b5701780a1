/*
 * Checks that the main menu's arcade button removes the menu controller, starts a game that is not
 * online, and keeps the same online manager object.
 */
using UnityEngine;
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void ArcadeLoadsMainAndKeepsTheMenusOnlineManager()
    {
        Load("MainMenu");
        var online = Find<OnlineManager>("OnlineManager");
        Assert.NotNull(Find<MainMenuController>("MenuController"));

        Find<MainMenuController>("MenuController").BtnArcadeAction();
        Host.Advance(0.02f);

        Assert.Null(GameObject.FindGameObjectWithTag("MenuController"));
        Assert.False(Find<GameController>("GameCtrl").IsOnlineGame);
        // Assert.Same compares references, so a newly created manager found under the same name
        // would fail this check.
        Assert.Same(online, Find<OnlineManager>("OnlineManager"));
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine and the server stand-ins are one per process, as in a player: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh player with the example's scenes in its build.
public abstract class Play
{
    protected Play()
    {
        Host.Reset();
        Scenes.Register();
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Advance(0.04f);
    }

    protected static void Step() => Host.Advance(0.02f);

    protected static T Find<T>(string tag) => GameObject.FindGameObjectWithTag(tag).GetComponent<T>();

    protected static GameObject Named(string name) => Scenes.Named[name];

    protected static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);

    protected static T Field<T>(object target, string field) => (T)Scenes.Field(target, field);

    // "MainMenu", then the Arcade button: the offline match in "Main".
    protected static GameController Arcade()
    {
        Load("MainMenu");
        Find<MainMenuController>("MenuController").BtnArcadeAction();
        Host.Advance(0.04f);
        return Find<GameController>("GameCtrl");
    }
}

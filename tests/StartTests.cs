/*
 * Checks a fresh start: the config loads, content bundles report the server version, and the
 * social manager and music object exist. After the menu scene reloads, the social manager and
 * debug manager each still exist exactly once.
 */
using LORRITRO.CFG;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartLoadsContentBundlesAndPersistentObjects()
    {
        Start();
        Do("frames 30");

        Assert.NotNull(CFG.Instance);
        Assert.Contains("Bundles loaded from server version: " + CFG.BundleVersion, Log);
        Assert.Contains("OnFloorDescent", Log);
        Assert.Single(Object.FindObjectsOfType<SocialManager>());
        Assert.NotNull(GameObject.FindGameObjectWithTag("music"));

        // The persistent objects outlive a reload of the menu.
        Do("scene 0", "frames 5");
        Assert.Single(Object.FindObjectsOfType<SocialManager>());
        Assert.Single(Object.FindObjectsOfType<LORRITRODebug.DebugManager>());
        Assert.NotNull(Object.FindObjectOfType<MainMenu>());
    }
}

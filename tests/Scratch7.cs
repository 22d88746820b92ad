using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class Scratch7 : GameTest
{
    readonly ITestOutputHelper o;
    public Scratch7(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Props()
    {
        Start(2);
        Do("frames 30");
        var p = GameManager.player;
        int worst = 0;
        for (int k = 0; k < 60; k++)
        {
            p.transform.position = new Vector3(-1.2f, p.transform.position.y - 2f);
            Do("frames 20");
            foreach (var g in UnityEngine.Object.FindObjectsOfType<PlatformGen>())
            {
                int n = g.GetComponentsInChildren<PlatformProp>().Count(x => x.transform.parent != null && x.transform.parent.GetComponent<PlatformTile>() != null);
                worst = Math.Max(worst, n);
            }
        }
        o.WriteLine("worst " + worst + " score " + GameManager.Score);
    }
}

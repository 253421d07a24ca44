using System;
using System.IO;
using System.Reflection;
using Gravity.ColorRoad;
using Gravity.DataBinding;
using Gravity.Platform;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game afresh for a test the way the start program does, and keeps what the
/// stand-ins printed.
/// </summary>
static class World
{
    public static StringWriter Output;

    public static void Boot(PlayerRecord record = null, int seed = 1)
    {
        Host.Reset();
        foreach (var type in new[] { typeof(PlayerCharacter), typeof(BagManager), typeof(ClientService), typeof(BindingManager), typeof(EnemyPositionMonitor) })
        {
            type.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        foreach (var name in new[] { "OnGameExitComplete", "OnShowGameExitComplete" })
        {
            typeof(ServiceProviderManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ServiceProviderManager.Instance, null);
        }
        Output = new StringWriter();
        Console.SetOut(Output);
        UnityEngine.Random.InitState(seed);
        Scenes.Boot(record ?? new PlayerRecord());
    }

    public static T Source<T>(string name)
    {
        return (T)BindingManager.Instance.GetSource(name);
    }

    /// <summary>
    /// What a button does: runs the bound command when it can execute; false when it cannot.
    /// </summary>
    public static bool Press(object source, string command)
    {
        var bound = (ICommand)BindingUtility.GetValue(source, command);
        if (!bound.CanExecute())
        {
            return false;
        }
        bound.Execute();
        return true;
    }

    public static void Seconds(float seconds)
    {
        Host.Step((int)Math.Round(seconds / Host.frameTime));
    }

    /// <summary>
    /// From the main menu into the City scene, to the first frame of the ready countdown.
    /// </summary>
    public static void EnterCity()
    {
        Press(Source<MainMenuViewModel>(MainMenuViewModel.BindName), "EnterGame");
        Host.Step();
    }
}

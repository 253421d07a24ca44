using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something a hole can swallow.
/// </summary>
public interface IEatableTarget
{
}

/// <summary>
/// What a hole reads of a thing it may eat: where it is, its level, the exp it gives and whether
/// it comes back; Kill removes it.
/// </summary>
public interface IItemsDataInfo
{
    Vector3 TargetPosition { get; }
    int GetItemLevel();
    int GetRewardExp();
    bool GetItemState();
    void Kill();
}

/// <summary>
/// A hole: found like any item through IItemsDataInfo, with its size and life as well.
/// </summary>
public interface IHole : IItemsDataInfo
{
    float HoleSize { get; }
    bool IsDead { get; }
    void ItemDie();
}

public enum PositionMonitorTargetType
{
    Enemy,
}

public interface IPositionMonitorTarget
{
    PositionMonitorTargetType MonitorType { get; }
}

/// <summary>
/// Keeps the targets whose positions are watched.
/// </summary>
public class EnemyPositionMonitor
{
    private static EnemyPositionMonitor instance;
    public static EnemyPositionMonitor Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EnemyPositionMonitor();
            }
            return instance;
        }
    }

    private readonly List<IPositionMonitorTarget> targets = new List<IPositionMonitorTarget>();

    public void AddTarget(IPositionMonitorTarget target)
    {
        targets.Add(target);
    }
}

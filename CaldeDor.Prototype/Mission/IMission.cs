/*
 * Contract for a task that can check its parameters, start, and announce completion through an
 * event carrying MissionCompleteEventArgs.
 */
using System;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 接口名：IMission
    /// 简述：任务接口
    /// </summary>
    public interface IMission
    {
        event EventHandler<MissionCompleteEventArgs> OnMissionComplete;

        void MissionStart();
        bool MissionCheckParam();
    }
}

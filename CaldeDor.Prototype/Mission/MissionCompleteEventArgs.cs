/*
 * Carries a mission's outcome: a status plus a JSON payload whose shape each mission decides.
 */
using System;
using Newtonsoft.Json.Linq;

namespace CaldeDor.Prototype.Mission
{
    public class MissionCompleteEventArgs : EventArgs
    {
        #region 属性

        public MissionStatus Status { get; set; }

        public JToken Data { get; set; }

        #endregion
    }
}

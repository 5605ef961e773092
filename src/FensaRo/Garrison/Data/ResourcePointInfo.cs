/*
 * Typed view over a byte-keyed dictionary for one resource point: network ID, master ID,
 * production rate and CD, maximum capture, and whether building has finished. Each property reads
 * or writes its own entry through the base GetValue and SetValue, with no logic between them.
 */
using FensaRo.Utils;
using System.Collections.Generic;

namespace FensaRo.Garrison.Data
{
    public class ResourcePointInfo : NMData
    {
        public ResourcePointInfo()
            : base()
        {
        }

        public ResourcePointInfo(Dictionary<byte, object> obj)
            : base(obj)
        {
        }

        public int NetworkID
        {
            get
            {
                return GetValue<int>(IDs.NetworkID);
            }
            set
            {
                SetValue(IDs.NetworkID, value);
            }
        }

        public float ProductionRate
        {
            get
            {
                return GetValue<float>(IDs.ProductionRate);
            }
            set
            {
                SetValue(IDs.ProductionRate, value);
            }
        }

        public float ProductionCD
        {
            get
            {
                return GetValue<float>(IDs.ProductionCD);
            }
            set
            {
                SetValue(IDs.ProductionCD, value);
            }
        }

        public float MaxCapture
        {
            get
            {
                return GetValue<float>(IDs.MaxCapture);
            }
            set
            {
                SetValue(IDs.MaxCapture, value);
            }
        }

        public int MasterID
        {
            get
            {
                return GetValue<int>(IDs.MasterID);
            }
            set
            {
                SetValue(IDs.MasterID, value);
            }
        }

        /// <summary>
        /// Backed by the FinishBuilding key, so the property name and the key name differ.
        /// </summary>
        public bool BuildingFinished
        {
            get
            {
                return GetValue<bool>(IDs.FinishBuilding);
            }
            set
            {
                SetValue(IDs.FinishBuilding, value);
            }
        }

        /// <summary>
        /// Keys here start at 1, while EffectInfo's start at 0. CaptureSpeed (5) has no property in
        /// this class; reading it means passing this key to the base accessors directly.
        /// </summary>
        public static class IDs
        {
            public const byte NetworkID = 1;
            public const byte MasterID = 2;
            public const byte ProductionRate = 3;
            public const byte ProductionCD = 4;
            public const byte CaptureSpeed = 5;
            public const byte MaxCapture = 6;
            public const byte FinishBuilding = 7;
        }
    }
}

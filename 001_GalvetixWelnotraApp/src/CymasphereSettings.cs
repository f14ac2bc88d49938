/*
 * A ScriptableObject asset whose inspector fields set the reset flags and the tween and sequence
 * capacities, exposed read-only through ICymasphereSettings.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Galvetix.Welnotra.App
{
    [CreateAssetMenu(fileName = "CymasphereSettings", menuName = "Cymasphere", order = 0)]
    public class CymasphereSettings : ScriptableObject, ICymasphereSettings
    {
        public bool resetLoginInfo;
        public bool resetLocalDb;
        public bool resetRemoteDb;
        /// <summary>
        /// Default capacities of 1250 tweens and 50 sequences apply unless the asset overrides
        /// them.
        /// </summary>
        public int tweenCapacity = 1250;
        public int sequenceCapacity = 50;

        public bool ResetLoginInfo => resetLoginInfo;
        public bool ResetLocalDb => resetLocalDb;
        public bool ResetRemoteDb => resetRemoteDb;

        public int TweenCapacity => tweenCapacity;
        public int SequenceCapacity => sequenceCapacity;
    }
}

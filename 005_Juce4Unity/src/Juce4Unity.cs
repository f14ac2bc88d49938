/*
 * Keeps the object holding this component alive across scene loads.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Juce4Unity
{
    public class Juce4Unity : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}

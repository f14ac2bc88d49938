/*
 * Serializable pair of a Scale and a Sprite, so the inspector can edit them as one entry.
 */
using Galvetix.Welnotra.Domain.DataStructs;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Scales {
    [System.Serializable]
    public struct ScaleSprite {
        public Scale scale;
        public Sprite sprite;
    }
}

/*
 * Holds an optional reference to the tile image inside a layout.
 */
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Cymatics
{
    public class CymaticLayout : MonoBehaviour
    {
        public ICymaticImage? cymaticImage;
    }
}

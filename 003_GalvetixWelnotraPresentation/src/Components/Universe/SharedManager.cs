/*
 * Declares a MonoBehaviour that has no fields or behaviour of its own.
 */
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Universe
{
    public class SharedManager : MonoBehaviour
    {

    }
}

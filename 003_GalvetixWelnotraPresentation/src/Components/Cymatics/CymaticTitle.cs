/*
 * Pairs an optional layout transform with an optional title text.
 */
using UnityEngine;
using TMPro;

namespace Galvetix.Welnotra.Presentation.Components.Cymatics
{
    public class CymaticTitle : MonoBehaviour
    {
        public Transform? layout;
        public TMP_Text? title;
    }
}

/*
 * Arranges twelve degree layouts and their buttons in sibling order from the current key and the
 * palette rotation. Two rotate buttons step the rotation up or down in the database. Layout is
 * redone whenever the Key or ActivePalette cell changes. In the editor, child order assigns each
 * button its degree, so the hierarchy order decides which degree a button represents.
 */
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.VoicingGenerator;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.StateManagement.CellStructure.Interface;
using Galvetix.Welnotra.Utils;
using MathE = Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Degrees
{
    public class DegreeList : MonoBehaviour
    {
        [SerializeField] private GameObject firstDegreeLine;
        [SerializeField] private RotateButton rotateButton;
        [SerializeField] private RotateButton rotateLeftButton;
        [SerializeField] private Transform[] layouts;
        [SerializeField] private DegreeListButton[] degrees;

        private Stream _updateLayout;

        private void Awake()
        {
            // The layout loop reads HarmonicDegrees by index and DegreeList indexes degrees by the
            // same position, so both arrays must hold exactly twelve entries.
            layouts.Length.ShouldEqual(12);
            degrees.Length.ShouldEqual(12);
            
            // The returned stream is kept only so OnDestroy can dispose both subscriptions at
            // once.
            _updateLayout = CellExtensions.SubscribeAll(UpdateLayout, true, Cells.Key, Cells.ActivePalette);
            rotateButton.button.onClick.AddListener(OnRotateClicked);
            rotateLeftButton.button.onClick.AddListener(OnRotateLeftClicked);
        }

        private void OnDestroy()
        {
            _updateLayout.Dispose();
        }

        private void OnValidate()
        {
            // Runs in the editor: the i-th child button takes the i-th harmonic degree, so
            // reordering children reassigns degrees.
            degrees = GetComponentsInChildren<DegreeListButton>();

            for(int i = 0; i < degrees.Length; i++)
                degrees[i].degree = Data.HarmonicDegrees[i]; 
        }
        private void OnRotateClicked()
        {
            // Rotation is stored unbounded here; UpdateLayout wraps it, so repeated presses never
            // leave the 12 slots.
            App.DbUtils.UpdateDb(rep => rep.ActivePalette.Rotation = rep.ActivePalette.Rotation + 1);
        }

        private void OnRotateLeftClicked()
        {
            App.DbUtils.UpdateDb(rep => rep.ActivePalette.Rotation = rep.ActivePalette.Rotation - 1);
        }

        private void UpdateLayout()
        {
            var key = Cells.Key.Value;
            var rotation = Cells.ActivePalette.Value.Rotation;

            for (int i = 0; i < layouts.Length; i++)
            {
                // The rotated position is wrapped by MathE.Wrap with bounds 0 and 11, then offset
                // by 2, so the degree entries start at sibling index 2. For example, i = 0 with a
                // wrapped result of 1 gives j = 3.
                int j = MathE.MathE.Wrap(i + rotation, 0, 11) + 2;
                var degree = Data.HarmonicDegrees[i];

                // The layout is chosen by the key the degree leads to, reduced to its common
                // equivalent, while the button is chosen by degree order. Both end up at the same
                // sibling slot.
                var index = Data.IndexOfCommonEquivalent(VoicingConverter.GetVoicingPrefix(key, degree));
                
                layouts[index].SetSiblingIndex(j);

                degrees[i].layout.SetSiblingIndex(j);

                // Expects each layout to carry an AnimateToLayout whose layoutElement has a
                // DegreeIcon; a missing component throws here.
                var icon = layouts[index].GetComponent<Animation.AnimatedLayout.AnimateToLayout>().layoutElement
                    .GetComponent<Components.Degrees.DegreeIcon>().icon;

                switch (degree)
                {
                    case Degree.I:
                    case Degree.II:
                    case Degree.III:
                    case Degree.IV:
                    case Degree.V:
                    case Degree.VI:
                    case Degree.VII:
                        icon.color = new Color(0.4f, 0.4f, 0.4f);
                        break;
                    default:
                        icon.color = new Color(0.2f, 0.2f, 0.2f);
                        break;
                }

                // The first-degree line is shown only while the rotation is positive, so zero and
                // negative rotations hide it.
                firstDegreeLine.SetActive(rotation > 0);
            }
        }
    }
}

/*
 * Integer spinner: down and up buttons step a reactive Value by one, wrapping or clamping it to
 * minimum..maximum, and a text field mirrors the value. Changing a bound or the wrap mode, or
 * enabling the component, re-runs the step with zero so the current value is brought back inside
 * the range.
 */
using System;
using Galvetix.Welnotra.Utils.MathE;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.ValueScroller
{
    public class ValueScroller : MonoBehaviour
    {
        [SerializeField]
        private Button cycleDown;
        [SerializeField]
        private Button cycleUp;
        [SerializeField]
        private TMP_Text valueField;
        [SerializeField]
        private int minimum;
        [SerializeField]
        private int maximum;
        [SerializeField]
        private bool wrap = true;

        /// <summary>
        /// Subscribed in Awake, so any outside assignment to Value also updates the text. Such
        /// assignments are not brought into range until the next step.
        /// </summary>
        public ReactiveProperty<int> Value { get; } = new(0);

        public int Minimum
        {
            get => minimum;
            set
            {
                minimum = value;
                CycleValue(0);
            }
        }

        public int Maximum {
            get => maximum;
            set
            {
                maximum = value;
                CycleValue(0);
            }
        }

        public bool Wrap
        {
            get => wrap;
            set
            {
                wrap = value;
                CycleValue(0);
            }
        }

        public string Display
        {
            get => valueField.text;
            // Writes only the text; the next step or Value change overwrites it.
            set => valueField.text = value;
        }

        private void Awake()
        {
            cycleDown.onClick.AddListener(CycleDown);
            cycleUp.onClick.AddListener(CycleUp);
            Value.Subscribe(OnValueChanged);
        }

        private void OnEnable()
        {
            CycleValue(0);
        }

        private void CycleDown()
        {
            CycleValue(-1);
        }

        private void CycleUp()
        {
            CycleValue(+1);
        }

        private void CycleValue(int direction)
        {
            var stepped = Value.Value + direction;
            // With wrap off the value stops at the bounds: with maximum 10 and value 10, CycleUp
            // gives 11, which is clamped back to 10.
            stepped = wrap ? stepped.Wrap(minimum, maximum) : stepped.Clamp(minimum, maximum);
            Display = stepped.ToString();
            Value.Value = stepped;
        }

        private void OnValueChanged(int value)
        {
            Display = value.ToString();
        }
    }
}

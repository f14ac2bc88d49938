/*
 * Forwards MIDI input to the sequencer's tap control on the same GameObject. Each qualifying
 * message becomes one tap.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Galvetix.Welnotra.Presentation.Components.SequencerUI;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Sequencer
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    /// <summary>
    /// RequireComponent keeps a SequencerTap on the GameObject, so GetComponent in Awake finds one.
    /// </summary>
    [RequireComponent(typeof(SequencerTap))]
    public class SequencerTapTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.SequencerTap;

        private SequencerTap _tap;

        private void Awake()
        {
            _tap = GetComponent<SequencerTap>();
        }

        public override IEnumerable<Layer> HandlesLayers() => new[] { Layer.Account, Layer.Palette };

        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            _tap.OnTap();
        }

        /// <summary>
        /// IsOn is always false. Switch and Trigger therefore tap on every message, Momentary taps
        /// on each message above the midpoint, and MomentarySwitch taps on each rising crossing.
        /// </summary>
        protected override bool IsOn(MidiMapping mapping) => false;
    }
}

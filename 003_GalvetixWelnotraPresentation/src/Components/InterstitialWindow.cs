/*
 * Shows a confirmation dialog before a dashboard setting is applied to a layer or before a key
 * transposition, and returns a promise that resolves on confirm and rejects with
 * CancelledException on cancel or error. The public entry points build the prompt text, then Show
 * checks a per-type flag in the persistent repository; when that flag is off it returns an already
 * resolved promise and opens nothing. The buttons, toggle and text come from the scene instance
 * registered in Awake, so Awake must run before any Show call. On confirm, the "don't show again"
 * toggle is written back to the flag.
 */
using System;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Presentation.Window;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class InterstitialWindow : ShiftWindow
    {
        [SerializeField] private Button confirm;
        [SerializeField] private Button cancel;
        [SerializeField] private Toggle dontShowAgain;
        [SerializeField] private TMP_Text descriptionField;

        /// <summary>
        /// Static handle to the scene instance; each later Awake overwrites it.
        /// </summary>
        private static InterstitialWindow Instance { get; set; }

        private void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public static IPromise ShowDashboard(String settingName, SettingAvailable s)
        {
            // A setting locked to a specific layer names that layer, while Layer.Any falls back to
            // the currently active layer.
            var layer = s.LockedToLayer();

            var mode = layer == Layer.Any
                ? PDb.Cells.ActiveLayer.Value.Layer
                : layer;
            // Key settings ignore that choice: the active palette's key Follow flag picks Account
            // when true and Palette otherwise.
            if (s is KeyAvailable)
            {
                mode = Db.Cells.ActivePalette.Value.APSetting.Key.Follow
                    ? Layer.Account
                    : Layer.Palette;
            }

            return Show(Type.Dashboard,
                "Apply " + settingName + " to the " + mode.Name() + " layer?");
        }

        public static IPromise ShowDegreeChange(Letter newKey, Degree degree)
        {
            // Degree.I is shown as Maj in the prompt, and every other degree passes through
            // unchanged.
            var d = degree == Degree.I ? Degree.Maj : degree;
            return Show(Type.DegreeChange,
                "Are you sure you want to transpose\nto the key of " + newKey.DisplayName() + " (" + d.DisplayName() + ")?");
        }

        private static IPromise Show(Type type, String description)
        {
            // Types without a stored flag, None included, count as disabled and resolve at once
            // without a dialog.
            var showOption = type switch
            {
                Type.DegreeChange => PDb.Cells.Repository.Value.InterstitialDegreeChange,
                Type.Dashboard => PDb.Cells.Repository.Value.InterstitialDashboard,
                _ => false
            };

            if (showOption)
            {
                CWindowManager.Instance.OpenWindow(Instance.gameObject, 0f, 0.98f);
                // Reset on every open so a tick from an earlier prompt does not carry over.
                Instance.dontShowAgain.isOn = false;
                Instance.descriptionField.text = description;

                // A separate promise lets both a cancel and any failure in the input chain end as
                // CancelledException, while Finally closes the window whatever the outcome.
                var promise = new Promise();

                PresentationUtils.YieldForInput(Instance, Instance.confirm.onClick, Instance.cancel.onClick)
                    .Then(result =>
                    {
                        if (result == WindowInputResult.Confirm)
                        {
                            switch (type)
                            {
                                case Type.DegreeChange:
                                    // The stored flag is the inverse of the toggle: ticking "don't
                                    // show again" writes false, so later Show calls for this type
                                    // skip the dialog.
                                    DbUtils.UpdatePDbMainThread(rep =>
                                        rep.InterstitialDegreeChange = !Instance.dontShowAgain.isOn);
                                    break;
                                case Type.Dashboard:
                                    DbUtils.UpdatePDbMainThread(rep =>
                                        rep.InterstitialDashboard = !Instance.dontShowAgain.isOn);
                                    break;
                                case Type.None:
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            promise.Resolve();
                        }
                        else
                        {
                            promise.Reject(new CancelledException());
                        }
                    })
                    .Catch(_ => { promise.Reject(new CancelledException()); })
                    .Finally(() => { CWindowManager.Instance.CloseWindow(); });
                
                return promise;
            }

            // With the dialog turned off, callers proceed as if the user had confirmed.
            return Promise.Resolved();
        }

        /// <summary>
        /// Rejection reason callers can test to tell a user cancel from other outcomes.
        /// </summary>
        public class CancelledException : Exception {}

        private enum Type
        {
            None,
            DegreeChange,
            Dashboard
        }
    }
}

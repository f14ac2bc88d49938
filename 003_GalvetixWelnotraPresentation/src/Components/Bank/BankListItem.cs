/*
 * A list row for one bank of the active palette. Create instantiates the prefab, builds one
 * CymaticData per bank cymatic from the twelve layout slots, images and titles, and sets Entry.
 * Start wires the select and rotate buttons and subscribes to the last selected bank, which drives
 * the outline alpha, and to bank edit mode, which shows the first-degree line. Edits go through
 * App.DbUtils, and OnDestroy disposes the cymatic data and both subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Animation.AnimatedLayout;
using Galvetix.Welnotra.Presentation.Components.Cymatics;
using Galvetix.Welnotra.Presentation.Components.Degrees;
using Galvetix.Welnotra.Presentation.EntryGameObjectList;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Assertions;
using Galvetix.Welnotra.Utils.Enumerable;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Bank
{
    using Bank = Galvetix.Welnotra.Domain.Repository.Models.Bank;

    public class BankListItem : EntryGameObject
    {
        [SerializeField]
        public Transform[] layoutElements = Array.Empty<Transform>();

        [SerializeField]
        public ICymaticImage[] cymatics = Array.Empty<ICymaticImage>();

        [SerializeField]
        public CymaticTitle[] titles = Array.Empty<CymaticTitle>();

        [SerializeField]
        public Button button;

        [SerializeField]
        public TMP_Text nameField;

        [SerializeField]
        public Image nameOutline;

        [SerializeField]
        private GameObject firstDegreeLine;
        
        [SerializeField]
        private RotateButton rotateButton;
        
        [SerializeField]
        private RotateButton rotateLeftButton;

        /// <summary>
        /// Filled by Create right after instantiation, before Start runs; OnDestroy disposes every
        /// item.
        /// </summary>
        private readonly List<CymaticData> _data = new();

        private Coroutine _bankEditTimer;
        private BankEditWindow _bankEditWindow;
        private bool _canEditBank;
        /// <summary>
        /// The handle returned by SubscribeAll; disposing it ends the edit-mode subscription.
        /// </summary>
        private Stream _showLine;

        public IEnumerable<CymaticData> CymaticData => _data;

        private void Start()
        {
            button.ShouldNotBeNull();
            nameField.ShouldNotBeNull();
            nameOutline.ShouldNotBeNull();
            // Create gives cymatic i the title at index i, and the prefab is expected to supply
            // exactly twelve slots of each kind.
            cymatics.Length.ShouldEqual(12);
            layoutElements.Length.ShouldEqual(12);
            titles.Length.ShouldEqual(12);

            button.onClick.AddListener(SelectBank);
            App.Cells.PDb.Cells.LastSelectedBank.Subscribe(OnLastSelectedBankChanged);
            _showLine = CellExtensions.SubscribeAll(
                UpdateLineDisplay,
                true,
                App.Cells.PDb.Cells.BankEditMode
            );
            
            rotateButton.button.onClick.AddListener(OnRotateRightClicked);
            rotateLeftButton.button.onClick.AddListener(OnRotateLeftClicked);
            
            // The layout animation stays off for the first frames; see WaitToEnableAnimation.
            StartCoroutine(WaitToEnableAnimation());
        }

        protected void OnDestroy()
        {
            foreach (var c in _data)
            {
                c.Dispose();
            }

            App.Cells.PDb.Cells.LastSelectedBank.Unsubscribe(OnLastSelectedBankChanged);
            _showLine?.Dispose();
            base.OnDestroy();
        }

        public static BankListItem Create(GameObject prefab, Transform parent, Bank bank,
            BankEditWindow bankEditWindow)
        {
            var comp = Instantiate(prefab, parent).GetComponent<BankListItem>();
            comp._bankEditWindow = bankEditWindow;
            // Every CymaticData shares the same layout and image arrays and gets only its own
            // title.
            var cymatics = bank.Cymatics.ToArray();
            for (var i = 0; i < cymatics.Length; i++)
            {
                var id = cymatics[i].CymaticId;
                var title = comp.titles[i];
                comp._data.Add(new CymaticData(id, comp.layoutElements, comp.cymatics, title));
            }

            comp.Entry = bank;
            return comp;
        }

        /// <summary>
        /// Works as a double press: the first call opens a 0.25 s window and a second call inside
        /// it shows the edit window. Calls at t=0 and t=0.2 open the editor, while calls at t=0 and
        /// t=0.3 just start a fresh window.
        /// </summary>
        public void EditBank()
        {
            if (_canEditBank)
            {
                if (Entry is Bank bank) _bankEditWindow.Show(bank);
            }
            else
            {
                if (_bankEditTimer is null)
                {
                    _canEditBank = true;
                    _bankEditTimer = StartCoroutine(BankEditTimer());
                }
            }
        }

        public void SelectBank()
        {
            if (Entry is Bank bank)
                App.Cells.PDb.SetSelectedEntryId(bank.BankId);
        }

        public void Swap(int a, int b)
        {
            App.DbUtils.UpdateDb(rep =>
            {
                // Moves the id currently at index a to index b in the active palette's bank order.
                ReorderableIdList<Domain.Repository.Models.Ids.BankId> bankIds = rep.ActivePalette.BankIds;
                bankIds.Move(bankIds[a], b);
            }, false);
        }

        protected override void UpdateUI()
        {
            var bank = Entry as Bank;
            bank.ShouldNotBeNull();

            nameField.text = bank.Name;
        }

        private IEnumerator BankEditTimer()
        {
            yield return new WaitForSeconds(0.25f);
            _canEditBank = false;
            _bankEditTimer = null;
        }

        /// <summary>
        /// The outline alpha is 0.1 when this row's bank has the same Id as the last selected bank;
        /// otherwise it is 0, including when either bank is null.
        /// </summary>
        private void OnLastSelectedBankChanged()
        {
            var bank = Entry as Bank;
            var lastSelectedBank = App.Cells.PDb.Cells.LastSelectedBank.Value;
            var a = 0f;
            if (bank is not null && lastSelectedBank is not null)
            {
                a = bank.Id.Equals(lastSelectedBank.Id) ? .1f : 0f;
            }

            nameOutline.color = nameOutline.color.SetA(a);
        }
        
        private void OnRotateLeftClicked()
        {
            var bank = Entry as Bank;
            
            if (bank is not null)
            {
                App.DbUtils.UpdateDb(rep =>
                {
                    // The bank is looked up by BankId in the repository being updated, and its
                    // stored Rotation is changed there.
                    var editBank = rep.Banks[bank.BankId];
                    editBank.Rotation--;
                }, false);
            }
        }

        private void OnRotateRightClicked()
        {
            var bank = Entry as Bank;
            if (bank is not null)
            {
                App.DbUtils.UpdateDb(rep =>
                {
                    var editBank = rep.Banks[bank.BankId];
                    editBank.Rotation++;
                }, false);
            }
        }

        private void UpdateLineDisplay()
        {
            firstDegreeLine.SetActive(App.Cells.PDb.Cells.BankEditMode.Value);
        }

        /// <summary>
        /// Turns off AnimateMove on every child AnimateToLayout for three frames, so the first
        /// layout passes place elements without movement animation, then turns it back on.
        /// </summary>
        private IEnumerator WaitToEnableAnimation()
        {
            var animations = GetComponentsInChildren<AnimateToLayout>();
            foreach (var anim in animations)
            {
                anim.AnimateMove = false;
            }
            for (var i = 0; i < 3; i++)
            {
                yield return null;
            }
            foreach (var anim in animations)
            {
                anim.AnimateMove = true;
            }
        }
    }
}

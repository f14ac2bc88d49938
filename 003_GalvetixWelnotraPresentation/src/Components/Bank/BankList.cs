/*
 * Shows the active banks as a scrolling list that is rebuilt when the bank set or the interface
 * display type changes. Awake checks references and starts a coroutine that waits one second, then
 * registers the factory and subscriptions. The factory chooses the prefab and item height from the
 * display type, and the add-bank area is kept after the items with a height set from the same
 * type. Update snaps vertical scrolling to whole item steps once the scroll has stopped moving.
 */
using System;
using System.Collections;
using System.Linq;
using Galvetix.Welnotra.App.Cells;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Components.Cymatics;
using Galvetix.Welnotra.Presentation.EntryGameObjectList;
using Galvetix.Welnotra.Presentation.Layout;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Bank
{
    public class BankList : EntryGameObjectList.EntryGameObjectList
    {
        [SerializeField]
        private GameObject bankPrefab;
        [SerializeField]
        private GameObject simpleBankPrefab;
        [SerializeField]
        private RectTransform addBankArea;
        [SerializeField]
        private BankEditWindow bankEditWindow;
        [SerializeField]
        private float addBankRatio = 1.0f;
        [SerializeField]
        private MyScrollRect scrollRect;
        [SerializeField]
        private FlexibleLayout layout;

        private void Awake()
        {
            bankPrefab.ShouldNotBeNull();
            addBankArea.ShouldNotBeNull();
            bankEditWindow.ShouldNotBeNull();
            scrollRect.ShouldNotBeNull();
            layout.ShouldNotBeNull();
            StartCoroutine(InitializeAfterDelay());
        }

        private void Update()
        {
            // Snapping only applies while vertical scrolling is enabled.
            if (!scrollRect.vertical)
            {
                return;
            }
            // Gives the number of snap steps. For example, 6 banks with 4 visible gives 6 - 4 + 1
            // = 3 steps, so positions snap to 0, 1/3, 2/3 and 1.
            int scrollAmount = Cells.ActiveBanks.Value.Count - layout.VisibleElementsInDistribution + 1;
            if (scrollAmount > 0 && scrollRect.velocity.y == 0f) {
                // Negative positions from over-scroll are clamped to 0 before snapping.
                var position = Mathf.Max(0,scrollRect.verticalNormalizedPosition);
                // With 3 steps, a position of 0.4 becomes round(1.2) = 1, and 1 / 3 gives a target
                // of about 0.333.
                float snappedPosition = Mathf.Round(position * scrollAmount) / scrollAmount;
                if (!Mathf.Approximately(position, snappedPosition))
                {
                    // Each frame moves a fraction of the remaining distance (deltaTime × 10), so
                    // the view eases toward the step over several frames instead of jumping.
                    scrollRect.verticalNormalizedPosition = Mathf.Lerp(position, snappedPosition, Time.deltaTime * 10);
                }
            }
        }

        protected void OnDestroy()
        {
            Cells.ActiveBanks.Unsubscribe(ActiveBanksChanged);
            PDb.Cells.InterfaceDisplayType.Unsubscribe(OnInterfaceDisplayTypeChanged);
            base.OnDestroy();
        }
        
        private void ActiveBanksChanged()
        {
            SetData(Cells.ActiveBanks.Value);
            // Moved after SetData so the add-bank area sits after the bank items.
            addBankArea.SetAsLastSibling();
            var addBankSize = PDb.Cells.InterfaceDisplayType.Value switch
            {
                InterfaceDisplayType.Cymatic => 148f,
                InterfaceDisplayType.Square => 120f,
                _ => 80f
            };
            var layoutElement = addBankArea.GetComponent<LayoutElement>();
            // Cymatic mode gets 148, Square 120, and any other type 80.
            layoutElement.preferredHeight = addBankSize;
        }

        private EntryGameObject Factory(IEntry entry)
        {
            var bank = entry.ShouldBeA<Domain.Repository.Models.Bank>();
            // Cymatic mode uses bankPrefab. Square and Rectangle use simpleBankPrefab, whose
            // cymatic components are cast to CymaticImageSimple below. Cymatic items keep the
            // prefab's own height.
            var bankObj =  BankListItem.Create(
                PDb.Cells.InterfaceDisplayType.Value == InterfaceDisplayType.Cymatic ? bankPrefab : simpleBankPrefab, 
                list, 
                bank, bankEditWindow);
            switch (PDb.Cells.InterfaceDisplayType.Value)
            {
                case InterfaceDisplayType.Square:
                    // Square items are 108 tall and their cymatic images are set square. Rectangle
                    // items are 80 tall with non-square images.
                    bankObj.GetComponent<LayoutElement>().preferredHeight = 108f;
                    foreach (var cymatic in bankObj.cymatics)
                    {
                        ((CymaticImageSimple)cymatic).SetSquare(true);
                    }

                    break;
                case InterfaceDisplayType.Rectangle:
                    bankObj.GetComponent<LayoutElement>().preferredHeight = 80f;
                    foreach (var cymatic in bankObj.cymatics)
                    {
                        ((CymaticImageSimple)cymatic).SetSquare(false);
                    }

                    break;
            }
            return bankObj;
        }

        private void Initialize()
        {
           
            Initialize(Factory);
            Cells.ActiveBanks.Subscribe(ActiveBanksChanged, true);
            PDb.Cells.InterfaceDisplayType.Subscribe(OnInterfaceDisplayTypeChanged);
        }

        private IEnumerator InitializeAfterDelay()
        {
            yield return new WaitForSeconds(1f);
            Initialize();
        }

        private void OnInterfaceDisplayTypeChanged()
        {
            // Clearing to an empty set before refilling lets items be made again through Factory,
            // which reads the new display type.
            SetData(Enumerable.Empty<IEntry>());
            ActiveBanksChanged();
        }
    }
}

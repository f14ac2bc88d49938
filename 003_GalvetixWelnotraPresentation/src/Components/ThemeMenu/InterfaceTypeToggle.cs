/*
 * A button that cycles the interface display type stored in the PDb. Its label shows the current
 * type as Cymatic, Simplified or Compressed.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Values;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.ThemeMenu
{
    public class InterfaceTypeToggle : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text text;
        
        private void Start()
        {
            Cells.PDb.Cells.InterfaceDisplayType.Subscribe(OnInterfaceDisplayTypeChanged, true);
            button.onClick.AddListener(OnButtonClicked);
        }
        
        private void OnDestroy()
        {
            Cells.PDb.Cells.InterfaceDisplayType.Unsubscribe(OnInterfaceDisplayTypeChanged);
        }
        
        private void OnButtonClicked()
        {
            // The cycle is Cymatic → Square → Rectangle → Cymatic. Any unexpected value resets to
            // Cymatic, so repeated clicks always return to the known loop.
            DbUtils.UpdatePDb(rep =>
                rep.InterfaceDisplayType = rep.InterfaceDisplayType switch
                {
                    InterfaceDisplayType.Cymatic => InterfaceDisplayType.Square,
                    InterfaceDisplayType.Square => InterfaceDisplayType.Rectangle,
                    InterfaceDisplayType.Rectangle => InterfaceDisplayType.Cymatic,
                    _ => InterfaceDisplayType.Cymatic
                });
        }
        
        private void OnInterfaceDisplayTypeChanged()
        {
            // Square is labelled "Simplified" and Rectangle "Compressed"; an unknown value shows
            // "???".
            text.text = Cells.PDb.Cells.InterfaceDisplayType.Value switch
            {
                InterfaceDisplayType.Cymatic => "Cymatic",
                InterfaceDisplayType.Square => "Simplified",
                InterfaceDisplayType.Rectangle => "Compressed",
                _ => "???"
            };
        }
    }
}

/*
 * Runs the modal window for renaming, deleting, or saving one bank as a template. Show stores the
 * bank and loads its name into the input. Confirm, Delete and SaveTemplate then act on that stored
 * bank and on the current input text. Each changes the repository inside DbUtils.UpdateDb. The
 * label on the template button is recomputed whenever the name text changes.
 */
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain.Repository.Models;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Bank
{
    public class BankEditWindow : MonoBehaviour
    {
        [SerializeField]
        private ModalWindowManager editWindow;
        [SerializeField]
        private TMP_InputField nameInput;
        [SerializeField]
        private TMP_Text saveOrEditTemplate;
        
        private Domain.Repository.Models.Bank _bank;

        private void Start()
        {
            editWindow.onConfirm.AddListener(OnConfirm);
            nameInput.onValueChanged.AddListener(OnNameChanged);
        }

        private void OnConfirm()
        {
            DbUtils.UpdateDb((rep) =>
            {
                // Confirm only renames. The bank is looked up by BankId in the repository when the
                // update runs, not taken from the stored object.
                rep.Banks[_bank.BankId].Name = nameInput.text;
            });
        }

        public void Delete()
        {
            editWindow.CloseWindow();
            // Must check that we're not deleting the active bank
            if (Equals(PDb.Cells.SelectedEntry.Value?.Id, _bank.Id))
            {
                // Picks the first active bank other than the one being deleted, so the selection
                // can move to it.
                var firstBank = Cells.ActiveBanks.Value.FirstOrDefault(b => !Equals(b.Id, _bank.Id))?.BankId;
                if (firstBank == null)
                {
                    // No more banks, so we assign the first layer
                    PDb.UpdateActiveLayer(l => l.SetLayer(Domain.DataStructs.Layer.Palette));
                }
                else
                {
                    PDb.UpdateActiveLayer(l => l.SetSelectedEntryId(firstBank));
                }
            }
            
            // Removal happens after the selection has been moved away from this bank.
            DbUtils.UpdateDb((rep) =>
            {
                rep.RemoveBank(_bank.BankId);
            });
        }
        
        public void SaveTemplate()
        {
            editWindow.CloseWindow();
            DbUtils.UpdateDb((rep) =>
            {
                var bank = rep.Banks[_bank.BankId];
                bank.Name = nameInput.text;
                // The name is written to the bank before the template call, so the template is
                // created or updated under the edited name.
                rep.CreateOrUpdateBankTemplate(bank);
            });
        }

        public void Show(Domain.Repository.Models.Bank bank)
        {
            editWindow.OpenWindow();
            _bank = bank;
            nameInput.text = _bank.Name;
            // Refreshes the template button label for the name just loaded.
            OnNameChanged(_bank.Name);
        }

        private void OnNameChanged(string newName)
        {
            // Determine if we need to update or create
            var exists = Cells.Repository.Value.BankTemplates.Any(t => !t.Default && t.Name == nameInput.text);
            // The check reads nameInput.text, not newName, and skips default templates. A name
            // that matches only a default template therefore shows "Create Template".
            saveOrEditTemplate.text = exists ? "Update Template" : "Create Template";
        }
    }
}

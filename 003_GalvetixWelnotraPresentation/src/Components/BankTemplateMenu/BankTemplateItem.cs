/*
 * Renders one row of the bank template menu: the template's name, one coloured cymatic image per
 * scale, and a delete button. Name edits are written back to the repository. Create instantiates
 * the prefab, records the template id, collects the cymatic children and subscribes UpdateUI to
 * the active theme; OnDestroy removes that subscription. UpdateNameField mutes the edit listener
 * while it writes text, so refreshes are not saved as renames.
 */
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Presentation.Components.Cymatics;
using Galvetix.Welnotra.Presentation.EntryGameObjectList;
using Galvetix.Welnotra.Utils.Assertions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galvetix.Welnotra.App;

namespace Galvetix.Welnotra.Presentation.Components.BankTemplateMenu
{
    public class BankTemplateItem : EntryGameObject
    {
        public BankTemplateId Id { get; private set; }
        [SerializeField]
        public Toggle addToggle;
        [SerializeField]
        private TMP_Text nameField;
        [SerializeField]
        private TMP_InputField nameFieldEdit;
        [SerializeField]
        public Button deleteButton;
        [SerializeField]
        public BankTemplateCymatic[] cymatics;
    
        private void OnDestroy()
        {
            Cells.ActiveTheme.Unsubscribe(UpdateUI);
            base.OnDestroy();
        }

        public static BankTemplateItem Create(GameObject prefab, Transform parent, BankTemplate bankTemplate)
        {
            var go = Instantiate(prefab, parent);
            var i = go.GetComponent<BankTemplateItem>();
            // The id is kept so Delete and renames can look the template up in the repository when
            // they run.
            i.Id = bankTemplate.BankTemplateId;
            // This includes inactive children. UpdateUI indexes this array by scale position, so
            // it needs at least as many entries as the template has scales.
            i.cymatics = i.GetComponentsInChildren<BankTemplateCymatic>(true);
            // Uses onSubmit, so a rename is stored when editing is submitted, not on each
            // keystroke.
            i.nameFieldEdit.onSubmit.AddListener(i.OnNameChanged);
            i.Entry = bankTemplate;
            Cells.ActiveTheme.Subscribe(i.UpdateUI);
            return i;
        }
        
        public void Delete()
        {
            DbUtils.UpdateDb((rep) =>
            {
                rep.RemoveBankTemplate(Id);
            });
        }
        
        protected override void UpdateUI()
        {
            // Unity's overloaded equality treats a destroyed object as null, so a theme callback
            // that arrives after destruction stops here.
            if (this == null)
            {
                return;
            }
            var bankTemplate = Entry.ShouldBeA<BankTemplate>();
            var theme = Cells.ActiveTheme.Value;
            UpdateNameField(bankTemplate.Name);
            // Default templates show a read-only label and no delete button. Other templates show
            // the editable field and the delete button.
            nameField.gameObject.SetActive(bankTemplate.Default);
            nameFieldEdit.gameObject.SetActive(!bankTemplate.Default);
            deleteButton.gameObject.SetActive(!bankTemplate.Default);
            for (int i = 0; i < bankTemplate.Count; i++)
            {
                var scale = bankTemplate.Scales[i];
                // Blank scales are shown gray. Any other scale takes the theme colour at the same
                // index i.
                var scaleColor = scale == Domain.DataStructs.Scale.blank ? 
                    Color.gray : 
                    theme[i].ToColor();
                cymatics[i].image.color = scaleColor;
                cymatics[i].scaleText.text = scale.Name();
            }
        }

        // These must be split, or it restarts the rendering of the UI after selecting it for editing.
        private bool _listenForNameEvents = true;
        private void OnNameChanged(string newName)
        {
            // This code checks if this field is being updated by an event or the user typing
            if (!_listenForNameEvents)
            {
                return;
            }
            DbUtils.UpdateDb((rep) =>
            {
                rep.BankTemplates[Id].Name = newName;
            });
        }

        private void UpdateNameField(string value)
        {
            _listenForNameEvents = false;
            nameField.text = value;
            nameFieldEdit.text = value;
            _listenForNameEvents = true;
        }
    }
}

/*
 * Builds main-scene UI in code for tests and drives it. Load resets the helper state and the
 * Errors list, creates the inactive canvas Root and the Prefabs holder, and returns the window
 * manager. It must run first, because Obj parents to Root and the prefab builders parent to
 * Prefabs. Tests then attach components with Add, whose name/value pairs go through Set to
 * SceneHelpers.Set, call Activate, and feed input with Click. Done checks everything logged since
 * Load.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Animation;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Presentation.Components.Bank;
using Galvetix.Welnotra.Presentation.Components.Sidebar.Abstract;
using Galvetix.Welnotra.Presentation.Components.Cymatics;
using Galvetix.Welnotra.Presentation.Components.Degrees;
using Galvetix.Welnotra.Presentation.Layout;
using Galvetix.Welnotra.Presentation.Setup;
using Galvetix.Welnotra.Presentation.Window;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Welnotra.Tests.MainScene
{
    /// <summary>
    /// The main scene as a test holds it: the services as Entry registers them, objects built under
    /// an inactive canvas with their serialized fields set as the scene file sets them, then
    /// activated (Awake, OnEnable) and run (Start, Update). Prefabs stay under an inactive holder.
    /// Errors and exceptions that the engine logs are kept, and Done asserts there were none.
    /// </summary>
    internal static class Scene
    {
        /// <summary>
        /// Shared by every test. Load clears it, so it only holds what was logged since the last
        /// Load.
        /// </summary>
        public static readonly List<string> Errors = new();
        /// <summary>
        /// Assigned by Load. Obj falls back to Root when no parent is given, so objects built
        /// before Activate wait under an inactive canvas for their Awake and OnEnable.
        /// </summary>
        public static GameObject Root, Prefabs;

        public static CWindowManager Load()
        {
            // SceneHelpers state is reset before this run's error list is cleared.
            SceneHelpers.Begin();
            Errors.Clear();
            // Only error, exception and assert entries are kept, each with its stack trace.
            // Warnings and plain logs pass without failing Done.
            Application.logMessageReceived += (message, stack, type) =>
            {
                if (type is LogType.Error or LogType.Exception or LogType.Assert) Errors.Add(message + "\n" + stack);
            };
            // The GraphicRaycaster sits beside the Canvas on the root. Deactivating it at once
            // keeps children added later from running Awake until Activate.
            Root = new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
            Root.SetActive(false);
            // Prefabs is a separate inactive root, not under the canvas, so templates are never
            // activated when Root is.
            Prefabs = new GameObject("Prefabs");
            Prefabs.SetActive(false);
            // A new GameObject is active and outside Root, so Metronome starts at once, before
            // anything on the canvas.
            new GameObject("Metronome").AddComponent<Metronome>();
            // The background button is built first because both the WindowBackground and the
            // manager's background field need it.
            var background = ButtonOn(Obj("WindowBackground"));
            // The inner Add runs first: WindowBackground gets its button, then CWindowManager gets
            // that WindowBackground as background.
            return Add<CWindowManager>(Obj("WindowManager"), "background", Add<WindowBackground>(background.gameObject, "button", background));
        }

        /// <summary>Activates the scene and runs its first frame.</summary>
        public static void Activate()
        {
            Root.SetActive(true);
            // One frame after activation lets Start and the first Update run on the whole canvas.
            EngineLoop.RunFrame();
        }

        public static void Done() => Assert.Empty(Errors);

        /// <summary>The account data that the server sends for an account with pro time left.</summary>
        public static void GrantPro() => DbUtils.UpdateEncryptedAccountData(d => d.SetMinutesLeftOfPro(60));

        /// <summary>More expressions on the cymatic, played in ascending order.</summary>
        public static void AddExpressions(CymaticId id, params Scale[] scales) => DbUtils.UpdateDb(r =>
        {
            // Each new expression is built from the cymatic's Parent with one of the given scales
            // and appended after the existing ones.
            var c = r.Cymatics[id];
            c.Expressions.AddRange(scales.Select(s => r.BuildExpression(c.Parent, s)));
            // Turning off Follow on the first expression makes the explicit ascending
            // ExpressionData set on the next line take effect for it.
            c.Expressions[0].Setting.ExpressionData.Follow = false;
            c.Expressions[0].Setting.ExpressionData.Value = new ExpressionData(SortOrder.Ascending, false);
        });

        public static GameObject Obj(string name, GameObject parent = null)
        {
            // A RectTransform is added so the object can sit under the canvas layout.
            var go = new GameObject(name, typeof(RectTransform));
            // A null parent means Root, and if Root is also null the object stays at scene top
            // level. Passing false keeps the local position instead of the world position.
            go.transform.SetParent((parent ?? Root)?.transform, false);
            return go;
        }

        /// <summary>Adds the component and sets its fields: name, value, name, value...</summary>
        public static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            // An existing component is reused. Adding the same type twice to one object therefore
            // returns one instance and only sets more fields on it.
            var c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Set(c, fields);
            return c;
        }

        /// <summary>The same on a new object: name, [parent,] name, value...</summary>
        public static T Add<T>(string name, params object[] fields) where T : Component => fields.Length % 2 == 1
            ? Add<T>(Obj(name, (GameObject)fields[0]), fields.Skip(1).ToArray())
            : Add<T>(Obj(name), fields);

        public static void Set(object target, params object[] fields)
        {
            // The entries are read two at a time as a field name and its value, so callers must
            // pass whole pairs.
            for (var i = 0; i < fields.Length; i += 2) SceneHelpers.Set(target, (string)fields[i], fields[i + 1]);
        }

        public static Button ButtonOn(GameObject go)
        {
            // The Image is added first and assigned as the Button's image, so the button has a
            // graphic to tint.
            var image = Add<Image>(go);
            var button = Add<Button>(go);
            button.image = image;
            return button;
        }

        public static Button Button(string name = "Button", GameObject parent = null) => ButtonOn(Obj(name, parent));

        public static TextMeshProUGUI Text(string name = "Text", GameObject parent = null) => Add<TextMeshProUGUI>(Obj(name, parent));

        public static TMP_InputField Input(string name, GameObject parent = null) => Add<TMP_InputField>(Obj(name, parent));

        public static ModalWindowManager Modal(string name, GameObject parent = null)
        {
            var m = Obj(name, parent);
            // Confirm, cancel and title are children of the modal object and go into the fields
            // ModalWindowManager reads.
            return Add<ModalWindowManager>(m, "confirmButton", Button("Confirm", m), "cancelButton", Button("Cancel", m), "windowTitle", Text("Title", m));
        }

        /// <summary>A sidebar button: its Button and IconButton, and the component that handles its clicks.</summary>
        public static T Sidebar<T>(string name, params object[] fields) where T : SidebarButton
        {
            var button = Button(name);
            // The IconButton shares the Button's object. Its icon image is a child named Icon.
            var icon = Add<IconButton>(button.gameObject, "button", button, "iconImage", Add<Image>("Icon", button.gameObject));
            // The iconButton pair is appended after the caller's pairs, so a caller cannot replace
            // it.
            return Add<T>(button.gameObject, fields.Concat(new object[] { "iconButton", icon }).ToArray());
        }

        /// <summary>The bank list with its row prefab: twelve pads (CymaticImage), their slots and titles.</summary>
        public static BankList BankList(out BankEditWindow editWindow)
        {
            // The row template lives under the inactive Prefabs holder, so only BankList's copies
            // of it run.
            var prefab = Obj("Bank", Prefabs);
            Add<LayoutElement>(prefab);
            var slots = new Transform[12];
            var pads = new ICymaticImage[12];
            var titles = new CymaticTitle[12];
            // All twelve pads share this one sprite.
            var sprite = new Sprite();
            for (var i = 0; i < 12; i++)
            {
                var pad = Obj("Pad", Obj("Slot" + i, prefab));
                // The layout slot stored is the Slot object, not the pad under it.
                slots[i] = pad.transform.parent;
                var image = Add<Image>("Image", pad);
                pads[i] = Add<CymaticImage>(pad, "cymaticImage", image, "cymaticButton", Button("Button", pad),
                    "fadeable", Add<Fadeable>(pad, "images", new[] { image }), "cymaticSprite", sprite, "plusIcon", Add<Image>("Plus", pad).gameObject);
                var title = Obj("Title" + i, prefab);
                titles[i] = Add<CymaticTitle>(title, "layout", title.transform, "title", Text("Text", title));
            }
            // layout and otherLayout both call Add<LayoutElement> on the same object. Because Add
            // reuses components, both fields hold the same LayoutElement.
            RotateButton Rotate(string name)
            {
                var b = Button(name, prefab);
                return Add<RotateButton>(b.gameObject, "button", b, "layout", Add<LayoutElement>(b.gameObject), "otherLayout", Add<LayoutElement>(b.gameObject));
            }
            // Index i of slots, pads and titles all belong to pad i.
            Add<BankListItem>(prefab, "layoutElements", slots, "cymatics", pads, "titles", titles, "button", Button("Select", prefab),
                "nameField", Text("Name", prefab), "nameOutline", Add<Image>("Outline", prefab), "firstDegreeLine", Obj("Line", prefab),
                "rotateButton", Rotate("RotateRight"), "rotateLeftButton", Rotate("RotateLeft"));

            var edit = Obj("BankEditWindow");
            // The edit window is returned through the out parameter so tests can drive it, and is
            // also passed to BankList below.
            editWindow = Add<BankEditWindow>(edit, "editWindow", Modal("Modal", edit), "nameInput", Input("Name", edit), "saveOrEditTemplate", Text("Save", edit));
            var area = Obj("AddBankArea");
            Add<LayoutElement>(area);
            // The same template is given for both bankPrefab and simpleBankPrefab.
            return Add<BankList>("BankList", "bankPrefab", prefab, "simpleBankPrefab", prefab, "addBankArea", area.transform, "bankEditWindow", editWindow,
                "scrollRect", Add<MyScrollRect>("Scroll"), "layout", Add<FlexibleLayout>("Layout"), "list", Obj("List").transform);
        }

        /// <summary>The pointer pressed, released and clicked on the object, as the event system sends it.</summary>
        public static void Click(Component c, bool down = true, bool up = true)
        {
            // Only the left button is set. No position or raycast data is filled in.
            var e = new PointerEventData { button = PointerEventData.InputButton.Left };
            // GetComponents on a component searches its whole GameObject, so every handler on that
            // object gets each event.
            if (down) foreach (var h in c.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
            // With up false only pointer-down is sent, which leaves a press held without a release
            // or click.
            if (!up) return;
            // Up is sent before click, in the order the event system uses for a press that ends on
            // the same object.
            foreach (var h in c.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
            foreach (var h in c.GetComponents<IPointerClickHandler>()) h.OnPointerClick(e);
        }
    }
}

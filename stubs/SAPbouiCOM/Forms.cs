// Stand-in for the SAP Business One UI API (SAPbouiCOM), the running client, written from the callers in src/.
// This file: the client's open forms and their items. Nothing is drawn; a form is its data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;

namespace SAPbouiCOM
{
    #region Forms
    /// <summary>The open forms, in z-order: the last visible one is the active form.</summary>
    public class Forms : IEnumerable
    {
        internal readonly List<Form> List = new List<Form>();

        public int Count { get { return List.Count; } }

        public Form ActiveForm
        {
            get
            {
                for (int i = List.Count - 1; i >= 0; i--)
                {
                    if (List[i].Visible) return List[i];
                }
                return null;
            }
        }

        /// <summary>By UniqueID (string) or by position (number).</summary>
        public Form Item(object Index)
        {
            Form f = Index is string ? List.Find(x => x.UniqueID == (string)Index) : List[Convert.ToInt32(Index)];
            if (f == null) throw new COMException("Form - Invalid Form: " + Index);
            return f;
        }

        /// <summary>Count is the form's TypeCount; 0 takes the lowest open instance of the type.</summary>
        public Form GetForm(string Type, int Count)
        {
            Form r = null;
            foreach (Form f in List)
            {
                if (f.TypeEx == Type && (Count == 0 || f.TypeCount == Count) && (r == null || f.TypeCount < r.TypeCount)) r = f;
            }
            if (r == null) throw new COMException("Form - Not found: type " + Type + ", count " + Count);
            return r;
        }

        public Form GetFormByTypeAndCount(int Type, int Count)
        {
            return GetForm(Type.ToString(), Count);
        }

        /// <summary>Opens the form on top; a UniqueID already open fails as in the client.</summary>
        internal void Add(Form f)
        {
            if (List.Exists(x => x.UniqueID == f.UniqueID)) throw new COMException("Form - Already exists: " + f.UniqueID);
            int n = 1;
            while (List.Exists(x => x.TypeEx == f.TypeEx && x.TypeCount == n)) n++;
            f.TypeCount = n;
            List.Add(f);
        }

        /// <summary>Over a copy, so a handler may close forms meanwhile.</summary>
        public IEnumerator GetEnumerator()
        {
            return List.ToArray().GetEnumerator();
        }
    }
    #endregion

    #region Form
    public class Form
    {
        private readonly Application app;
        private bool visible;

        internal Form(Application a, string uid, string type, string title, bool show)
        {
            app = a;
            UniqueID = uid;
            TypeEx = type;
            Title = title;
            visible = show;
            Items = new Items();
        }

        /// <summary>A form of an .srf: Application/forms/action[@type='add']/form.</summary>
        internal Form(Application a, XmlElement x)
            : this(a, x.GetAttribute("uid"), x.HasAttribute("FormType") ? x.GetAttribute("FormType") : x.GetAttribute("type"),
                   x.GetAttribute("title"), x.GetAttribute("visible") != "0")
        {
            Left = Number(x, "left");
            Top = Number(x, "top");
            Width = Number(x, "width");
            Height = Number(x, "height");
            foreach (XmlElement i in x.SelectNodes("items/action[@type='add']/item"))
            {
                XmlElement s = i["specific"];
                BoFormItemTypes t = (BoFormItemTypes)Number(i, "type");
                object spec = null;
                if (t == BoFormItemTypes.it_EDIT) spec = new EditText { Value = s == null ? "" : s.GetAttribute("value") };
                if (t == BoFormItemTypes.it_STATIC) spec = new StaticText { Caption = s == null ? "" : s.GetAttribute("caption") };
                Items.Add(new Item(i.GetAttribute("uid"), spec));
            }
        }

        private static int Number(XmlElement x, string name)
        {
            int n;
            int.TryParse(x.GetAttribute(name), out n);
            return n;
        }

        public string UniqueID { get; private set; }
        public string TypeEx { get; private set; }
        public int TypeCount { get; internal set; }
        public string Title { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Items Items { get; private set; }
        public bool Selected { get { return app.Forms.ActiveForm == this; } }

        /// <summary>Showing a form brings it to the front.</summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; if (value) Select(); }
        }

        /// <summary>Nothing is drawn, so there is nothing to hold back or repaint.</summary>
        public void Update()
        {
        }

        public void Select()
        {
            if (app.Forms.List.Remove(this)) app.Forms.List.Add(this);
        }

        /// <summary>ItemEvent et_FORM_CLOSE before (a handler may cancel) and after; then the form is gone.</summary>
        public void Close()
        {
            if (app.Act(b => app.RaiseItem(this, BoEventTypes.et_FORM_CLOSE, b))) app.Forms.List.Remove(this);
        }
    }
    #endregion

    #region Items
    public class Items : IEnumerable
    {
        private readonly List<Item> list = new List<Item>();

        /// <summary>By UniqueID (string) or by position (number).</summary>
        public Item Item(object Index)
        {
            Item i = Index is string ? list.Find(x => x.UniqueID == (string)Index) : list[Convert.ToInt32(Index)];
            if (i == null) throw new COMException("Item - Invalid item: " + Index);
            return i;
        }

        internal void Add(Item i)
        {
            list.Add(i);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class Item
    {
        internal Item(string uid, object specific)
        {
            UniqueID = uid;
            Specific = specific;
        }

        public string UniqueID { get; private set; }

        /// <summary>EditText for an edit item, StaticText for a static item; the other kinds are not modelled (null).</summary>
        public object Specific { get; private set; }
    }

    public class EditText
    {
        public string Value { get; set; }
    }

    public class StaticText
    {
        public string Caption { get; set; }
    }
    #endregion
}

// Stand-in for the SAP Business One UI API (SAPbouiCOM), the running client, written from the callers in src/.
// This file: the menus that add-ons put into the client (the client's own menus are not modelled).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SAPbouiCOM
{
    #region Menus
    /// <summary>
    /// Application.Menus finds any menu by UID and lists the menus without a known father;
    /// MenuItem.SubMenus finds and lists that menu's children.
    /// </summary>
    public class Menus : IEnumerable
    {
        private readonly Application app;
        private readonly MenuItem owner;

        internal Menus(Application a, MenuItem o)
        {
            app = a;
            owner = o;
        }

        internal List<MenuItem> List { get { return owner == null ? app.RootMenus : owner.Children; } }

        public bool Exists(string UniqueID)
        {
            return Find(UniqueID) != null;
        }

        /// <summary>By UID (string) or by position (number).</summary>
        public MenuItem Item(object Index)
        {
            MenuItem m = Index is string ? Find((string)Index) : List[Convert.ToInt32(Index)];
            if (m == null) throw new COMException("Menu - Not found: " + Index);
            return m;
        }

        /// <summary>Removes the menu with its submenus.</summary>
        public void RemoveEx(string UniqueID)
        {
            MenuItem m = Item(UniqueID);
            (m.Father == null ? app.RootMenus : m.Father.Children).Remove(m);
            Forget(m);
        }

        private void Forget(MenuItem m)
        {
            app.MenuList.Remove(m.UID);
            foreach (MenuItem c in m.Children) Forget(c);
        }

        private MenuItem Find(string uid)
        {
            MenuItem m;
            return app.MenuList.TryGetValue(uid, out m) && (owner == null || m.Father == owner) ? m : null;
        }

        /// <summary>Adds a menu at position (or last); a UID that exists already fails as in the client.</summary>
        internal MenuItem Add(string uid, int position)
        {
            if (app.MenuList.ContainsKey(uid)) throw new COMException("Menu - Already exists: " + uid);
            MenuItem m = new MenuItem(app, uid, owner);
            app.MenuList.Add(uid, m);
            List.Insert(position >= 0 && position < List.Count ? position : List.Count, m);
            return m;
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToArray().GetEnumerator();
        }
    }
    #endregion

    #region MenuItem
    public class MenuItem
    {
        internal readonly List<MenuItem> Children = new List<MenuItem>();
        internal readonly MenuItem Father;

        internal MenuItem(Application a, string uid, MenuItem father)
        {
            UID = uid;
            Father = father;
            SubMenus = new Menus(a, this);
        }

        public string UID { get; private set; }
        public Menus SubMenus { get; private set; }
    }
    #endregion
}

/*
 * Extension helpers for XML configuration trees, marker-file detection and observable collections;
 * the two sort helpers reorder an ObservableCollection in place, item by item, so a bound view
 * sees individual moves instead of a reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace iSMP3Configurator.Model
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Returns the child element called name, creating and appending it when absent; with empty
        /// set, an existing child is removed and a fresh empty one is appended at the end of root.
        /// </summary>
        public static XmlElement GetXmlBranch(this XmlElement root
            , string name
            , bool empty)
        {
           // Return branch named "name", or create a new one if it didn't exist!
            XmlElement branch = root[name];
            if (branch != null && !empty) { return branch; }
            if (branch != null) { root.RemoveChild(branch); }               // remove child branch
            root.AppendChild(branch = root.OwnerDocument.CreateElement(name));
            return branch;
        }

        public static bool IsMkroFile(this string f)
        {
            // Ordinal, case-sensitive match, so a name ending in ".MKR" returns false; null
            // returns false instead of throwing.
            return f != null && f.EndsWith(".mkr", StringComparison.Ordinal);
        }
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> coll)
        {
            var c = new ObservableCollection<T>();
            foreach (var e in coll) c.Add(e);
            return c;
        }
        /// <summary>
        /// OrderBy gives the sorted order; each sorted item is then moved from its current index to
        /// slot j, so once slot j is filled it stays fixed.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var comp = new Comparer<T>(comparison);
            var sortableList = collection.OrderBy(x=> x, comp).ToList();
            for (int j = 0; j < sortableList.Count(); j++)
                collection.Move(collection.IndexOf(sortableList[j]), j);
        }
        /// <summary>
        /// Same in-place move loop as Sort, driven by a ReverseComparer built from the same
        /// comparison.
        /// </summary>
        public static void DescendingSort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var comp = new ReverseComparer<T>(comparison);
            var sortableList = collection.OrderBy(x=> x, comp).ToList();
            for (int j = 0; j < sortableList.Count(); j++)
                collection.Move(collection.IndexOf(sortableList[j]), j);
        }
    }
}

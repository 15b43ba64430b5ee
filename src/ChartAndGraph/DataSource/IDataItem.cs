/*
 * Contract for a named data-source entry whose name can be set, whose name change can be
 * cancelled, and which raises NameChanged carrying a string and the item itself.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ChartAndGraph.DataSource
{
    /// <summary>
    /// A data item for a data source, each slice must have a unique name
    /// For the graph data source you should use TimeGraphPoint instead of DataItem
    /// </summary>
    public interface IDataItem
    {
        /// <summary>
        /// gets/sets the name of the category for the data. this must be unique for the slice / data point
        /// </summary>
        string Name { get; set; }
        void CancelNameChange ();
        event Action<string,IDataItem> NameChanged;
    }
}

/*
 * Defines whether bar meshes are flat or have depth, and a struct holding one value of a series
 * that mixes series types.
 */
using System;
using UnityEngine;

namespace ChartAndGraph
{
    /// <summary>
    /// This Enum represent depth of the bar in 3D 
    /// </summary>
    public enum MeshDimention
    {
        _2D,
        _3D
    }

    /// <summary>
    /// This struct lets you access values on a series that mixes different types of series
    ///  </summary>
    public struct MixedSeriesGenericValue
	{
		private String name;
		private int index;
		private int subIndex;
		private double x;
		private double y;
		/// <summary>
		/// A second x/y pair kept beside x and y.
		/// </summary>
		private double x1;
		private double y1;
		private double size;
		private double high;
		private double low;
		private object userData;
	}
}

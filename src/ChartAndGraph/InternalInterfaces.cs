/*
 * Internal contracts that let chart code reach the sparse data source behind pie, radar and
 * pyramid data; radar data also exposes its value range, per-category data and a change event.
 */
using System;
using UnityEngine;

namespace ChartAndGraph
{

    internal interface IInternalPieData
    {
        ChartSparseDataSource InternalDataSource
        {
            get;
        }
    }

    internal interface IInternalRadarData
    {
        ChartSparseDataSource InternalDataSource
        {
            get;
        }
        double GetMinValue();
        double GetMaxValue();
        event EventHandler InternalDataChanged;
        /// <summary>
        /// Category data is fetched by integer index.
        /// </summary>
        RadarChartData.CategoryData getCategoryData(int i);
    }

	public interface IInternalSettings 
	{
		event EventHandler InternalOnDataUpdate;
		event EventHandler InternalOnDataChanged;

	}

	internal interface InternalItemEvents
	{
		IInternalUse Parent
		{
			get;set;
		}
		object UserData {
			get;
			set;
		}
	}

    internal interface IInternalPyramidData
    {
        ChartSparseDataSource InternalDataSource
        {
            get;
        }
    }
}

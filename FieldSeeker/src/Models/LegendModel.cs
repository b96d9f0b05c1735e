/*
 * Describes one legend row: its label and image, the feature layer name, an expanded flag and a
 * layer icon URI.
 */
using Microsoft.Maui.Controls;
using System;

namespace FieldSeeker.Models
{
    public class LegendModel
    {
        public string LegendName { get; set; }
        public ImageSource ImageLegend { get; set; }
        public string FeatureLayerName { get; set; }
        public bool IsExpanded { get; set; }
        public System.Uri LayerIcon { get; set; }
    }
}

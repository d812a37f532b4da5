using System;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    /// <summary>
    /// Methods of the same form as the File3dm versions, working on a document's layer table.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Used to add a layer to a <see cref="LayerTable"/>.
        /// This function also ensures that a layer with the same parent and name will not be added.
        /// </summary>
        /// <param name="layers">This is the <see cref="LayerTable"/>.</param>
        /// <param name="name">The name of the layer.</param>
        /// <param name="color">The <see cref="Color"/> for the layer.</param>
        /// <param name="isVisible">Bool value to determine whether layer is visible or hidden. (visible by default)</param>
        /// <param name="isLocked">Bool value to determine whether layer is locked or not. (unlocked by default)</param>
        /// <param name="parentLayerIndex">The <see cref="Layer"/> index of the parent for the layer. (-1 by default)</param>
        /// <returns>
        /// A <see cref="Layer"/> within a <see cref="LayerTable"/>.
        /// </returns>
        public static Layer AddLayer(this LayerTable layers, string name, Color color = default(Color), bool isVisible = true, bool isLocked = false, int parentLayerIndex = -1)
        {
            if (!Layer.IsValidName(name))
                return null;

            for (int i = 0; i < layers.Count; i++)
            {
                if (layers[i].IsDeleted)
                    continue;

                if (layers[i].Name == name)
                {
                    var id = layers[i].ParentLayerId;
                    var parent = layers.FindId(id);
                    int index = id != Guid.Empty ? parent.Index : -1;
                    if (index == parentLayerIndex)
                        return layers[i];
                }
            }

            Layer newLayer = new Layer();

            newLayer.Color = color;
            newLayer.Name = name;
            newLayer.IsLocked = isLocked;
            newLayer.IsVisible = isVisible;

            if (parentLayerIndex >= 0)
            {
                var parent = layers[parentLayerIndex];
                newLayer.ParentLayerId = parent.Id;
            }

            // The table keeps its own copy of the layer, so the properties are set again on the
            // stored layer.
            var layerIndex = layers.Add(newLayer);
            newLayer = layers[layerIndex];
            newLayer.Color = color;
            newLayer.Name = name;
            newLayer.IsLocked = isLocked;
            newLayer.IsVisible = isVisible;

            if (parentLayerIndex >= 0)
            {
                var parent = layers[parentLayerIndex];
                newLayer.ParentLayerId = parent.Id;
            }

            // A failed Add gives a negative index. layers[layerIndex] above is read before this
            // check.
            if (layerIndex < 0)
                return null;

            return newLayer;
        }
        /// <summary>
        /// Used to add a layer to a <see cref="LayerTable"/>.
        /// This function allows for layers to be added by defining their full path.
        /// This function also ensures that a layer with the same parent and name will not be added.
        /// </summary>
        /// <param name="layers">This is the <see cref="LayerTable"/>.</param>
        /// <param name="name">The name of the layer.</param>
        /// <param name="color">The <see cref="Color"/> for the layer.</param>
        /// <param name="isVisible">Bool value to determine whether layer is visible or hidden. (visible by default)</param>
        /// <param name="isLocked">Bool value to determine whether layer is locked or not. (unlocked by default)</param>
        /// <returns>
        /// A <see cref="Layer"/> within a <see cref="LayerTable"/>.
        /// </returns>
        public static Layer AddLayerByFullPath(this LayerTable layers, string name, Color color = default(Color), bool isVisible = true, bool isLocked = false)
        {
            if (!Layer.IsValidName(name))
                return null;

            Layer layer = null;

            string[] seperator = { "::" };
            // An empty part such as in "A::::B" fails IsValidName, so AddLayer returns null and
            // layer.Index then throws.
            if (name.Contains(seperator[0]))
            {
                var strings = name.Split(seperator, StringSplitOptions.None);
                int parentIndex = -1;
                foreach (var s in strings)
                {
                    layer = layers.AddLayer(s, color, isVisible, isLocked, parentIndex);
                    parentIndex = layer.Index;
                }
            }
            else
            {
                layer = layers.AddLayer(name, color, isVisible, isLocked);
            }

            return layer;
        }

    }


}

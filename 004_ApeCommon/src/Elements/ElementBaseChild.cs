/*
 * Pairs an element with a transform and serializes both under the keys "Element" and "Transform".
 * The deserializing constructor reads only the keys that are present and leaves a missing one at
 * its default.
 */
using Rhino.Geometry;
using System;
using System.Runtime.Serialization;

namespace ApeCommon.Elements
{
	[Serializable]
	public class ElementBaseChild : ISerializable
	{

		public ElementBase Element { get; set; }

		public Transform Transform { get; set; }

		public ElementBaseChild(ElementBase element, Transform transform)
		{
			Element = element;
			Transform = transform;
		}

		protected ElementBaseChild(SerializationInfo info, StreamingContext context)
		{
			SerializationInfoEnumerator enumerator = info.GetEnumerator();

			while (enumerator.MoveNext())
			{
				var current = enumerator.Current;

				switch (current.Name)
				{
					case "Element":
						Element = (ElementBase)info.GetValue("Element", typeof(ElementBase));
						break;
					case "Transform":
						Transform = (Transform)info.GetValue("Transform", typeof(Transform));
						break;
				}
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Element", Element);
			info.AddValue("Transform", Transform);
		}
	}
}

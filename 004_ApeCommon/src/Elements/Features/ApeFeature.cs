/*
 * Abstract base for features attached to an element; it holds the owning element and a validity
 * flag that subclasses compute in CheckValidity. Adding to a collection is left to subclasses,
 * while removal simply removes this instance. Only IsValid is serialized, so the parent link has
 * to be set again by the owner, as ElementBase does through Features.SetParent.
 */
using Soltavex.Ape.CommonUtils;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Transform = Rhino.Geometry.Transform;

namespace ApeCommon.Elements.Features
{
	[Serializable]
	public abstract class ApeFeature : IApeFeature, ISerializable
	{
		public ElementBase FeatureParent { get; protected internal set; }

		public bool IsValid { get; protected set; }
		/// <summary>
		/// These explicit interface members let IApeFeature callers set the parent and validity
		/// despite the restricted public setters.
		/// </summary>
		ElementBase IApeFeature.FeatureParent { get => FeatureParent; set => FeatureParent = value; }
		bool IApeFeature.IsValid { get => IsValid; set => IsValid = value; }

		protected ApeFeature()
		{

		}

		protected ApeFeature(SerializationInfo serializationInfo, StreamingContext context)
		{
			SerializationInfoEnumerator enumerator = serializationInfo.GetEnumerator();

			while(enumerator.MoveNext())
			{
				var current = enumerator.Current;

				switch(current.Name)
				{
					case "IsValid":
						IsValid = serializationInfo.GetBoolean(current.Name);
						break;
				}
			}
		}

		public abstract void Transform(Transform xForm);

		public bool RemoveFromCollection(FeatureCollection collection)
		{
			return collection.Remove(this);
		}

		public abstract void AddToCollection(FeatureCollection collection);

		public ApeFeature Copy()
		{
			// Copies through the General byte helpers, then reattaches the same parent, since the
			// serialized form does not carry it.
			ApeFeature copy = General.CreateFromBytes<ApeFeature>(General.ConvertToBytes(this));
			copy.FeatureParent = this.FeatureParent;
			return copy;
		}

		protected abstract void CheckValidity();

		protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("IsValid", IsValid);
		}
		#region ISerializable Members
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			GetObjectData(info, context);
		}

		#endregion

		void IApeFeature.CheckValidity()
		{
			CheckValidity();
		}

		public override string ToString()
		{
			return "Ape Feature";
		}

		public abstract Adapters.IControlBinder GetControlBinder (Adapters.IUIAdapter adapter, int displayOrder);

	}
}

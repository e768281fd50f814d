// Stand-in for Unity's Transform: the hierarchy, with local position, rotation and scale; world position,
// rotation and scale, TransformPoint and InverseTransformPoint go through the parents. The parent setter
// keeps the world position, SetParent(p, false) the local one. foreach runs over the children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> mChildren = new List<Transform>();
		private Transform mParent;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, mParent))
				return;
			bool wasActive = gameObject.activeInHierarchy;
			var pos = position;
			var rot = rotation;
			var scale = lossyScale;
			Detach();
			mParent = parent;
			if (!ReferenceEquals(parent, null))
				parent.mChildren.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = ReferenceEquals(parent, null) ? Vector3.one : parent.lossyScale;
				localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
			gameObject.HierarchyActivityChanged(wasActive);
		}

		internal void Detach()
		{
			if (!ReferenceEquals(mParent, null))
				mParent.mChildren.Remove(this);
			mParent = null;
		}

		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		// the scales multiplied down the hierarchy (rotations between them left out)
		public Vector3 lossyScale
		{
			get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
		}

		// a point in this transform's space, in world space
		public Vector3 TransformPoint(Vector3 point)
		{
			var p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return mParent == null ? p : mParent.TransformPoint(p);
		}

		// a point in world space, in this transform's space
		public Vector3 InverseTransformPoint(Vector3 point)
		{
			if (mParent != null)
				point = mParent.InverseTransformPoint(point);
			var p = Quaternion.Inverse(localRotation) * (point - localPosition);
			var s = localScale;
			return new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		public Transform GetChild(int index)
		{
			return mChildren[index];
		}

		public IEnumerator GetEnumerator()
		{
			return mChildren.ToArray().GetEnumerator();
		}
	}
}

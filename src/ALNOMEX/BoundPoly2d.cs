/*
 * Stores 2D polygon hit areas as arrays of local vertices and groups them into sets that are
 * tested, compared and drawn together. A set passes each call on to its polygons. Before a polygon
 * can report z, test a point or draw, RuntimeInit must give it a holder transform, whose position
 * is added to every local vertex. Point tests first check a local bounding rectangle, which is
 * rebuilt whenever vertices are set. They then run an even-odd crossing test over a lazily built
 * index list that skips repeated vertices, and drawing uses the same list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

namespace ALNOMEX
{
	[Serializable]
	public class BoundPoly2dSet
	{
		[SerializeField]
		List<BoundPoly2d> mBounds = new List<BoundPoly2d>();

		/// <summary>
		/// Yields lazily; the count is read once when enumeration starts, so polygons added during
		/// enumeration are not visited.
		/// </summary>
		public IEnumerable<BoundPoly2d> AllBounds
		{
			get
			{
				for (int i = 0, top = mBounds.Count; i < top; i++)
				{
					yield return mBounds[i];
				}
			}
		}

		/// <summary>
		/// Each polygon goes through BoundPoly2d.CopyFrom, so the new set has its own polygon
		/// objects but no holder transform until RuntimeInit is called on it.
		/// </summary>
		public static BoundPoly2dSet CopyFrom(BoundPoly2dSet source)
		{
			BoundPoly2dSet copy = new BoundPoly2dSet();

			for (int i = 0, limit = source.mBounds.Count; i < limit; i++)
			{
				copy.mBounds.Add(BoundPoly2d.CopyFrom(source.mBounds[i]));
			}

			return copy;
		}

		/// <summary>
		/// Sets are equal only when they hold the same number of polygons and each pair at the same
		/// position matches, so the same polygons in another order compare unequal.
		/// </summary>
		public bool IsEqualTo(BoundPoly2dSet a)
		{
			if (a == null)
				return false;

			if (a.mBounds.Count != mBounds.Count)
				return false;

			for (int i = 0; i != mBounds.Count; i++)
			{
				BoundPoly2d b = mBounds[i];
				BoundPoly2d c = a.mBounds[i];

				if (!b.IsEqualsTo(c))
					return false;
			}

			return true;
		}

		public void RuntimeInit(Transform holderTransform)
		{
			for (int i = mBounds.Count - 1; i >= 0; i--)
			{
				mBounds[i].RuntimeInit(holderTransform);
			}
		}

		public void AddBoundPoly(BoundPoly2d poly)
		{
			mBounds.Add(poly);
		}

		/// <summary>
		/// Returns the depth of the first polygon's holder, or 0 for an empty set; it reads the
		/// transform, so RuntimeInit must have run first.
		/// </summary>
		public float ZOrder
		{
			get
			{
				return mBounds.Count > 0 ? mBounds[0].z : 0f;
			}
		}

		/// <summary>
		/// Returns true as soon as any polygon contains the point; an empty set gives false.
		/// </summary>
		public bool IsPointInside(Vector2 point)
		{
			bool answer = false;

			for (int i = mBounds.Count - 1; i >= 0; i--)
			{
				if (mBounds[i].IsPointInside(point))
				{
					answer = true;
					break;
				}
			}

			return answer;
		}

		public void DebugDraw(Color col)
		{
			for (int i = 0, top = mBounds.Count; i < top; i++)
			{
				mBounds[i].DebugDraw(col);
			}
		}
	}

	[Serializable]
	public class BoundPoly2d
	{
		Transform 	mHolderTransform;
		/// <summary>
		/// Derived from the vertices and rebuilt by Init, RuntimeInit and CopyFrom.
		/// </summary>
		Rect 		mLocalBounds;	// Not necessary to save

		[SerializeField]
		Vector2[]	mHullVertices;

		[SerializeField]
		int[]		mReindexer;		// This is used to only draw lines once. 0 indexed array into mHullVertices. Start with a 0

		public BoundPoly2d() {}

		public Vector2[] Vertices
		{
			get { return mHullVertices; }
		}

		public static BoundPoly2d CopyFrom(BoundPoly2d source)
		{
			BoundPoly2d answer = new BoundPoly2d();

			// Arrays are assigned, not duplicated, so the copy shares them with the source and
			// changes to their elements show in both.
			answer.mHullVertices = source.mHullVertices;
			answer.mReindexer = source.mReindexer;
			answer.UpdateLocalBounds();

			return answer;
		}

		/// <summary>
		/// Each array must be null in both or non-null in both; non-null arrays must match in
		/// length and element by element, in order.
		/// </summary>
		internal bool IsEqualsTo(BoundPoly2d y)
		{
			if(y == null)
				return false;

			if((y.mHullVertices == null && mHullVertices != null)
				|| (y.mHullVertices != null && mHullVertices == null))
				return false;

			if((y.mReindexer == null && mReindexer != null)
				|| (y.mReindexer != null && mReindexer == null))
				return false;

			if(mHullVertices != null)
			{
				int count = mHullVertices.Length;

				if (y.mHullVertices.Length != count)
					return false;

				for (int i = 0; i != count; i++)
				{
					Vector2 a = mHullVertices[i];
					Vector2 b = y.mHullVertices[i];
					if (a != b)
					{
						return false;
					}
				}
			}

			if(mReindexer != null)
			{
				int count = mReindexer.Length;

				if (y.mReindexer.Length != count)
					return false;

				for (int i = 0; i != count; i++)
				{
					int a = mReindexer[i];
					int b = y.mReindexer[i];
					if (a != b)
					{
						return false;
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Converting each Vector3 to Vector2 drops its z value.
		/// </summary>
		public void Init(Vector3[] vertices)
		{
			mHullVertices = new Vector2[vertices.Length];
			for (int i = 0, top = vertices.Length; i < top; i++)
			{
				mHullVertices[i] = vertices[i];
			}
			mReindexer = null;
			UpdateLocalBounds();
		}
		
		public void Init(Vector2[] vertices)
		{
			int count = vertices.Length;
			mHullVertices = new Vector2[count];

			Array.Copy(vertices, mHullVertices, count);
			mReindexer = null;
			UpdateLocalBounds();
		}

		public void RuntimeInit(Transform holderTransform)
		{
			mHolderTransform = holderTransform;
			if (mHullVertices != null && mHullVertices.Length > 0)
				UpdateLocalBounds();
		}

		
		public void RuntimeInit(Transform holderTransform, Vector3[] vertices)
		{
			mHolderTransform = holderTransform;
			mHullVertices = new Vector2[vertices.Length];
			for (int i = 0, top = vertices.Length; i < top; i++)
			{
				mHullVertices[i] = vertices[i];
			}
			mReindexer = null;
			UpdateLocalBounds();
		}
		
		public void RuntimeInit(Transform holderTransform, Vector2[] vertices)
		{
			mHolderTransform = holderTransform;
			int count = vertices.Length;
			mHullVertices = new Vector2[count];
			
			Array.Copy(vertices, mHullVertices, count);
			mReindexer = null;
			UpdateLocalBounds();
		}
		
		/// <summary>
		/// Reads the holder transform, so it requires RuntimeInit to have run.
		/// </summary>
		public float z
		{
			get { return mHolderTransform.position.z; }
		}

		#region draw

		/// <summary>
		/// Keeps the index of the first occurrence of each distinct vertex, comparing coordinates
		/// within float.Epsilon; for vertices (0,0),(1,0),(0,0),(1,1) the result is 0,1,3.
		/// </summary>
		void InitReindexer()
		{
			// 1 - Create a tmp buffer to store values which already have been drawn
			List<int> alreadyDrawn 				= new List<int>();
			List<Vector2> alreadyDrawnVertices 	= new List<Vector2>();

			for (int i = 0; i < mHullVertices.Length; i++) 
			{
				// 1 - Is point's values already exist?
				if (alreadyDrawnVertices.FindIndex(v => (Mathf.Abs(v.x - mHullVertices[i].x) <= float.Epsilon) && (Mathf.Abs(v.y - mHullVertices[i].y) <= float.Epsilon)) == -1) 
				{
					// 1 - It's new - add it
					alreadyDrawn.Add(i);
					alreadyDrawnVertices.Add(mHullVertices[i]);
				}
			}

			mReindexer = alreadyDrawn.ToArray();
		}

		/// <summary>
		/// Rebuilds only when the index list is empty, as it is after the vertices are set, or an
		/// index lies past the end of the vertex array.
		/// </summary>
		void UpdateReindexer()
		{
			if(mReindexer == null || mReindexer.Length == 0)
				InitReindexer();

			int max = mHullVertices.Length;

			// 1 - Check indices bounds
			// Only if someone else updated our vertices (check via length)
			for (int i = 0; i < mReindexer.Length; i++)
			{
				int pi = mReindexer[i];

				if (pi >= max)
				{
					InitReindexer();
					break;
				}
			}
		}

		Vector2[] GetProjecedVertices()
		{
			UpdateReindexer();

			Vector2[] answer = new Vector2[mReindexer.Length];
			
			for (int i = 0; i < mReindexer.Length; i++)
			{
				// Only the holder's position is added; its rotation and scale do not affect the
				// result.
				answer[i] = mHullVertices[mReindexer[i]] + (Vector2)mHolderTransform.position;
			}

			return answer;
		}

		public void DebugDraw(Color col)
		{
			Vector2[] vertices = GetProjecedVertices();

			for (int i = 0; i < vertices.Length; i++)
			{
				int from = 0;
				int to = 0;

				// The first vertex joins the last one, closing the outline; every other vertex
				// joins its predecessor.
				if (i == 0)
				{
					from = i;
					to = vertices.Length - 1;
				}
				else
				{
					from = i;
					to = i - 1;
				}

				Vector3 a = new Vector3(vertices[from].x, vertices[from].y, z);
				Vector3 b = new Vector3(vertices[to].x, vertices[to].y, z);
				// A duration of 0 shows the line for a single frame, so this must be called every
				// frame to stay visible.
				Debug.DrawLine(a, b, col, 0f);
			}
		}

		#endregion


		public bool IsPointInside(Vector2 point)
		{
			bool answer = false;
			Vector2 pos = (Vector2)mHolderTransform.position;

			// The point is shifted into local space so the rectangle check rejects far points
			// before the edge loop.
			if (mLocalBounds.Contains(point - pos))
			{
				UpdateReindexer();

				// j trails i by one and starts at the last index, so the first pass covers the
				// closing edge.
				for (int i = 0, j = mReindexer.Length - 1; i < mReindexer.Length; j = i++)
				{
					Vector2 p = mHullVertices[mReindexer[i]] + pos;
					Vector2 q = mHullVertices[mReindexer[j]] + pos;

					// The answer flips for each edge that straddles the point's horizontal line
					// and crosses it to the right of the point; the straddle test guarantees p.y
					// and q.y differ, so the division is never by zero. For the square
					// (0,0),(1,0),(1,1),(0,1) and point (0.5,0.5), only the edge at x=1 counts,
					// giving one flip and true.
					if ( ( (p.y > point.y) != (q.y > point.y) ) && (point.x < (q.x - p.x) * (point.y - p.y) / (q.y - p.y) + p.x) )
						answer = !answer;
				}
			}

			return answer;
		}
		
		
		/// <summary>
		/// Needs at least one vertex, because it seeds both extremes from the first one. Skipping
		/// the max check after a new min loses nothing, since a value below the running minimum
		/// cannot also exceed the running maximum.
		/// </summary>
		void UpdateLocalBounds()
		{
			float minX = mHullVertices[0].x;
			float minY = mHullVertices[0].y;
			
			float maxX = minX;
			float maxY = minY;
			
			for (int i = 1, top = mHullVertices.Length; i < top; i++)
			{
				Vector2 v = mHullVertices[i];
				if (v.x < minX)
					minX = v.x;
				else if (v.x > maxX)
					maxX = v.x;
				
				if (v.y < minY)
					minY = v.y;
				else if (v.y > maxY)
					maxY = v.y;
			}
			
			mLocalBounds = Rect.MinMaxRect(minX, minY, maxX, maxY);
		}
	}
}

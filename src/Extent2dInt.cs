/*
 * A serializable set of four integer margins, left, right, top and bottom, used to grow a
 * rectangle or convert to one. Every constructor and Set clamp negative inputs to 0.
 */
using System;
using System.Linq;
using UnityEngine;

[System.Serializable]
public struct Extent2dInt
{
    [SerializeField]
    private int xLeft;
    [SerializeField]
	private int xRight;
	[SerializeField]
	private int yTop;
	[SerializeField]
	private int yBottom;


	public Extent2dInt(int xLeft, int xRight, int yTop, int yBottom)
	{
		this.xLeft = Mathf.Max (0,xLeft);
		this.xRight = Mathf.Max (0,xRight);
		this.yTop = Mathf.Max (0,yTop);
		this.yBottom = Mathf.Max (0,yBottom);
	}

	public Extent2dInt(float xLeft, float xRight, float yTop, float yBottom)
	{
		// Float inputs are truncated toward zero before clamping, so 2.9 becomes 2 and -0.5
		// becomes 0.
		this.xLeft = Mathf.Max (0,(int)xLeft);
		this.xRight = Mathf.Max (0,(int)xRight);
		this.yTop = Mathf.Max (0,(int)yTop);
		this.yBottom = Mathf.Max (0,(int)yBottom);
	}


	public int XLeft 
    { 
	get
		{
			return xLeft;
		} 
	}

	public int XRight 
	{
	get
		{
			return xRight;
		}
	}

	public int YTop 
	{
	get
		{
			return yTop;
		}
	}

	public int YBottom
	{
	get
		{
			return yBottom;
		}
	}


	public void Set(int xLeft, int xRight, int yTop, int yBottom)
	{
		this.xLeft = Mathf.Max (0,xLeft);
		this.xRight = Mathf.Max (0,xRight);
		this.yTop = Mathf.Max (0,yTop);
		this.yBottom = Mathf.Max (0,yBottom);
	}

    // adds horizontal and vertical padding to the source
    public RectInt Add (RectInt src)
    {
        // For example, a source with Left 10, Top 5, Right 30 and Bottom 20, and margins xLeft 2,
        // xRight 1, yTop 3 and yBottom 4, gives 8, 2, 31 and 24, that is RectInt(8, 2, 23, 22).
        int left = src.Left - xLeft;
        int top = src.Top - yTop;
        int right = src.Right + xRight;
        int bottom = src.Bottom + yBottom;
        return new RectInt (left, top, right - left, bottom - top);
    }

    public int Width 
    {
		get 
        {
			return xLeft + xRight;
		}
	}

	public int Height
	{
		get 
        {
			return yTop + yBottom;
		}
	}

    // allows implicit conversion from Extent2dInt to RectInt
    public static implicit operator RectInt (Extent2dInt extent)
    {
        // Here the fields are read as edge positions, not margins: (2, 10, 3, 8) becomes x 2, y 3,
        // width 8 and height 5.
        return new RectInt (extent.xLeft, extent.yTop, extent.xRight - extent.xLeft, extent.yBottom - extent.yTop);
    }
    
    public static readonly Extent2dInt Zero = new Extent2dInt ();

}

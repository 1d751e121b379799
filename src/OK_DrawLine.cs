using System;
using System.Drawing;

namespace GP2TrackSelect
{
	/// <summary>
	/// Pen that walks over a Graphics and draws where it goes, used for the track map.
	/// </summary>
	/// <remarks>
	/// Angles are degrees, clockwise from the +x axis as System.Drawing measures them,
	/// so 270 points up. Nothing is drawn until the pen is dropped.
	/// </remarks>
	public class OK_DrawLine
	{
		private Graphics mo_Graphics;
		private double md_X;
		private double md_Y;
		private double md_Angle;
		private bool mb_PenDown = false;

		/// <summary>
		/// Width of what is drawn next.
		/// </summary>
		public float PenWidth { get; set; } = 1;

		/// <summary>
		/// Colour of what is drawn next.
		/// </summary>
		public Color PenColor { get; set; } = Color.Black;

		/// <summary>
		/// Constructor placing the pen at (x, y) on the Graphics, heading the given angle.
		/// </summary>
		public OK_DrawLine(Graphics o_Graphics, double d_X, double d_Y, double d_Angle)
		{
			mo_Graphics = o_Graphics;
			setPoint(d_X, d_Y, d_Angle);
		}

		/// <summary>
		/// Puts the pen down: from now on forward and backward draw.
		/// </summary>
		public void dropPen() { mb_PenDown = true; }

		/// <summary>
		/// Moves the given number of pixels along the heading, drawing while the pen is down.
		/// </summary>
		public void forward(double d_Distance)
		{
			double d_Rad = md_Angle * Math.PI / 180.0;
			double d_NewX = md_X + d_Distance * Math.Cos(d_Rad);
			double d_NewY = md_Y + d_Distance * Math.Sin(d_Rad);
			if (mb_PenDown) drawLine(md_X, md_Y, d_NewX, d_NewY);
			md_X = d_NewX;
			md_Y = d_NewY;
		}

		/// <summary>
		/// Moves the given number of pixels against the heading, drawing while the pen is down.
		/// </summary>
		public void backward(double d_Distance) { forward(-d_Distance); }

		/// <summary>
		/// Turns clockwise by the given degrees; a negative value turns left.
		/// </summary>
		public void turnRight(double d_Degrees) { md_Angle += d_Degrees; }

		/// <summary>
		/// Goes to the point and takes the heading, without drawing.
		/// </summary>
		public void setPoint(double d_X, double d_Y, double d_Angle)
		{
			md_X = d_X;
			md_Y = d_Y;
			md_Angle = d_Angle;
		}

		public double getX() { return md_X; }

		public double getY() { return md_Y; }

		public double getAngle() { return md_Angle; }

		/// <summary>
		/// Draws an arrow of the given size from the current point along the heading;
		/// the pen stays where it is.
		/// </summary>
		public void drawArrow(double d_Size)
		{
			double d_Rad = md_Angle * Math.PI / 180.0;
			double d_TipX = md_X + d_Size * Math.Cos(d_Rad);
			double d_TipY = md_Y + d_Size * Math.Sin(d_Rad);
			drawLine(md_X, md_Y, d_TipX, d_TipY);
			// the two barbs point back from the tip, 30 degrees off the shaft
			for (int side = -1; side <= 1; side += 2)
			{
				double d_BarbRad = d_Rad + Math.PI + side * Math.PI / 6.0;
				drawLine(d_TipX, d_TipY, d_TipX + d_Size / 2.0 * Math.Cos(d_BarbRad), d_TipY + d_Size / 2.0 * Math.Sin(d_BarbRad));
			}
		}

		private void drawLine(double d_X1, double d_Y1, double d_X2, double d_Y2)
		{
			using (Pen o_Pen = new Pen(PenColor, PenWidth))
				mo_Graphics.DrawLine(o_Pen, (float)d_X1, (float)d_Y1, (float)d_X2, (float)d_Y2);
		}
	}
}

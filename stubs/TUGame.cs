// Stand-in for the game library's jp.netgamers.free.tugame part, which can't be had: written from
// its callers in src/ (see README), with only the members that they call. Drawing goes through
// GL1 onto Mesa's OSMesa; text is drawn with System.Drawing over the rendered image.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using jp.netgamers.free.tuogl;

namespace jp.netgamers.free.tugame {

public interface ITUChoose {
	bool choose(object obj);
}

public class TUGame : Form {
	public static string Title;
	static Random Rand = new Random();
	internal static TUGame Game;
	// The buttons drawn in the frame being painted, and in the last one painted.
	internal static List<TU2DButton> Drawn = new List<TU2DButton>();
	internal static List<TU2DButton> LastDrawn = new List<TU2DButton>();
	List<Tuple<RectangleF, string, bool>> Texts = new List<Tuple<RectangleF, string, bool>>();
	Timer Timer;
	Bitmap Image;
	IntPtr Buffer;
	Font TextFont;

	public TUGame() {
		Game = this;
		ClientSize = new Size(1280, 720);
		wmCreated();
		Text = Title;
		Application.Run(this);
	}
	public static int rnd(int n) {
		return Rand.Next(n);
	}
	public virtual void wmCreated() {
	}
	public virtual void wmTimer() {
	}
	public virtual void wmDraw() {
	}
	public virtual void wmMouseClickL(float x, float y) {
	}
	public virtual void onMouseClickR(int x, int y) {
	}
	public virtual void onMouseWheel(int d) {
	}
	public void setFrameRate(int fps) {
		Timer = new Timer();
		Timer.Interval = 1000 / fps;
		Timer.Tick += (s, e) => wmTimer();
		Timer.Start();
	}
	public float getHeightf() {
		return 72;
	}
	public float getWidthf() {
		return 72f * ClientSize.Width / ClientSize.Height;
	}
	float unit() {
		return ClientSize.Height / 72f;
	}
	// Screen units of a pixel of the client area.
	internal PointF toUnits(int px, int py) {
		return new PointF(px / unit() - getWidthf() / 2, 36 - py / unit());
	}
	/// <summary>Text with its top-left corner at (x, y).</summary>
	public void draw(string s, float x, float y) {
		Texts.Add(Tuple.Create(new RectangleF(x, y, 0, 0), s, false));
	}
	internal void drawCentred(string s, float x, float y, float w, float h) {
		Texts.Add(Tuple.Create(new RectangleF(x - w / 2, y + h / 2, w, h), s, true));
	}

	protected override void OnPaintBackground(PaintEventArgs e) {
	}
	protected override void OnPaint(PaintEventArgs e) {
		int w = ClientSize.Width, h = ClientSize.Height;
		if (w == 0 || h == 0) {
			return;
		}
		if (Image == null || Image.Width != w || Image.Height != h) {
			if (Image != null) {
				Image.Dispose();
				System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
			}
			Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(w * h * 4);
			Image = new Bitmap(w, h, w * 4, PixelFormat.Format32bppRgb, Buffer);
			TextFont = new Font("IPAGothic", 2.6f * unit(), GraphicsUnit.Pixel);
		}
		GL1.MakeCurrent(Buffer, w, h);
		GL1.MatrixMode(GL0._PROJECTION);
		GL1.LoadIdentity();
		GL1.Ortho(getWidthf(), getHeightf(), -1, 1);
		GL1.MatrixMode(GL0._MODELVIEW);
		GL1.LoadIdentity();
		Texts.Clear();
		Drawn = new List<TU2DButton>();
		wmDraw();
		GL1.glFinish();
		LastDrawn = Drawn;
		e.Graphics.Clear(Color.Black);
		e.Graphics.DrawImageUnscaled(Image, 0, 0);
		StringFormat centre = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
		foreach (var t in Texts) {
			RectangleF r = t.Item1;
			PointF p = new PointF((r.X + getWidthf() / 2) * unit(), (36 - r.Y) * unit());
			if (t.Item3) {
				e.Graphics.DrawString(t.Item2, TextFont, Brushes.White, new RectangleF(p, new SizeF(r.Width * unit(), r.Height * unit())), centre);
			} else {
				e.Graphics.DrawString(t.Item2, TextFont, Brushes.White, p);
			}
		}
	}
	protected override void OnMouseMove(MouseEventArgs e) {
		TUMain.MouseX = e.X;
		TUMain.MouseY = e.Y;
		Refresh();
	}
	protected override void OnMouseDown(MouseEventArgs e) {
		OnMouseMove(e);
		if (e.Button == MouseButtons.Left) {
			TUMain.MouseL = true;
		}
		Invalidate();
	}
	protected override void OnMouseUp(MouseEventArgs e) {
		OnMouseMove(e);
		if (e.Button == MouseButtons.Left) {
			TUMain.MouseL = false;
			PointF p = toUnits(e.X, e.Y);
			TU2DButton b = LastDrawn.LastOrDefault(o => o.isOver(p));
			if (b == null) {
				wmMouseClickL(p.X, p.Y);
			} else if (b.Choose != null) {
				b.Choose.choose(b);
			}
		} else if (e.Button == MouseButtons.Right) {
			onMouseClickR(e.X, e.Y);
		}
		Invalidate();
	}
	protected override void OnMouseWheel(MouseEventArgs e) {
		onMouseWheel(e.Delta / 120);
		Invalidate();
	}
}

public class TURetroGame : TUGame {
}

public class TU2DCharArray {
	internal float X, Y;
	internal string S;

	public TU2DCharArray(float x, float y, string s) {
		X = x;
		Y = y;
		S = s;
	}
}

public class TU2DWindow {
	public bool Enable = true;
	public float Margin;
	public float BorderWidth;
	float X, Y, W, H;
	List<TU2DCharArray> Chars = new List<TU2DCharArray>();
	internal List<TU2DButton> Buttons = new List<TU2DButton>();

	public TU2DWindow(float x, float y, float w, float h) {
		X = x;
		Y = y;
		W = w;
		H = h;
	}
	public void add(TU2DCharArray c) {
		Chars.Add(c);
	}
	public bool draw() {
		if (!Enable) {
			return false;
		}
		if (W != 0 && H != 0) {
			float l = X - W / 2 + Margin, r = X + W / 2 - Margin, b = Y - H / 2 + Margin, t = Y + H / 2 - Margin;
			GL1.Rect(0xffc0c0c0, l, b, r, t);
			GL1.Rect(0xe0203048, l + BorderWidth, b + BorderWidth, r - BorderWidth, t - BorderWidth);
		}
		foreach (TU2DCharArray c in Chars) {
			TUGame.Game.draw(c.S, X + c.X, Y + c.Y);
		}
		foreach (TU2DButton b in Buttons) {
			b.draw(X, Y);
		}
		return true;
	}
}

public class TU2DButton {
	public ITUChoose Choose;
	float X, Y, W, H;
	float AX, AY;
	string Label;

	public TU2DButton(float x, float y, float w, float h, string ja, string en) {
		X = x;
		Y = y;
		W = w;
		H = h;
		Label = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? ja : en;
	}
	public void setParent(TU2DWindow w) {
		w.Buttons.Add(this);
	}
	internal void draw(float px, float py) {
		AX = px + X;
		AY = py + Y;
		GL1.Rect(0xff3c5a8c, AX - W / 2, AY - H / 2, AX + W / 2, AY + H / 2);
		TUGame.Game.drawCentred(Label, AX, AY, W, H);
		TUGame.Drawn.Add(this);
	}
	internal bool isOver(PointF p) {
		return Math.Abs(p.X - AX) <= W / 2 && Math.Abs(p.Y - AY) <= H / 2;
	}
	public bool isDown() {
		return TUMain.MouseL && TUGame.LastDrawn.Contains(this) && isOver(TUGame.Game.toUnits(TUMain.MouseX, TUMain.MouseY));
	}
}

public class TUDate {
	int TicksPerSecond;
	long Ticks;
	string Format;

	public TUDate(int ticksPerSecond) {
		TicksPerSecond = ticksPerSecond;
	}
	public void setFormat(string format) {
		Format = format;
	}
	public void set(int ticks) {
		Ticks = ticks;
	}
	public string toString() {
		return DateTime.MinValue.AddTicks(Ticks * TimeSpan.TicksPerSecond / TicksPerSecond).ToString(Format, CultureInfo.InvariantCulture);
	}
}

public class TULib {
	/// <summary>Direction of (dx, dy) counter-clockwise from +x in 16ths of a turn, 0..15.</summary>
	public static int getAngle16i(int dx, int dy) {
		return ((int) Math.Round(Math.Atan2(dy, dx) * 8 / Math.PI) + 16) % 16;
	}
	public static float getAngle360(int dx, int dy) {
		double d = Math.Atan2(dy, dx) * 180 / Math.PI;
		return (float) (d < 0 ? d + 360 : d);
	}
}

public class TUAssets {
	/// <summary>One array a line of the file assets/path beside the program, its fields split on tabs.</summary>
	public static T[][] readTSV<T>(string path) {
		string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "assets", path);
		return File.ReadAllLines(file).Where(s => s.Length > 0).Select(s => s.Split('\t').Select(f => (T) Convert.ChangeType(f, typeof(T), CultureInfo.InvariantCulture)).ToArray()).ToArray();
	}
	public static T[] readTSVArray<T>(string path) {
		return readTSV<T>(path).SelectMany(a => a).ToArray();
	}
}
}

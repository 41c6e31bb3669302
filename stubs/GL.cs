// Stand-in for the game library's jp.netgamers.free.tuogl part, which can't be had: written from
// its callers in src/ (see README), with only the members that they call. The calls are handed on
// to Mesa's real OpenGL through OSMesa (libOSMesa.so.8), which renders into a memory buffer.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace jp.netgamers.free.tuogl {

public class GL0 {
	public const int _DEPTH_BUFFER_BIT = 0x0100;
	public const int _COLOR_BUFFER_BIT = 0x4000;
	public const int _MODELVIEW = 0x1700;
	public const int _PROJECTION = 0x1701;
	public const int _LIGHTING = 0x0B50;
	public const int _LIGHT0 = 0x4000;
	public const int _COLOR_MATERIAL = 0x0B57;
	public const int _NORMAL_ARRAY = 0x8075;
	public const int _COLOR_ARRAY = 0x8076;
	public const int _AMBIENT = 0x1200;
	public const int _DIFFUSE = 0x1201;
	public const int _POSITION = 0x1203;
	public const int _DEPTH_TEST = 0x0B71;
	public const int _UNSIGNED_BYTE = 0x1401;
	public const int _TRIANGLES = 0x0004;
}

public class GL1 {
	const string Lib = "libOSMesa.so.8";
	static IntPtr Context;
	static short[] Vertices;
	static uint[] Colors;
	static sbyte[] Normals;
	static int ColorSize;

	[DllImport(Lib)] static extern IntPtr OSMesaCreateContextExt(int format, int depthBits, int stencilBits, int accumBits, IntPtr share);
	[DllImport(Lib)] static extern byte OSMesaMakeCurrent(IntPtr context, IntPtr buffer, int type, int width, int height);
	[DllImport(Lib)] static extern void OSMesaPixelStore(int name, int value);
	[DllImport(Lib)] static extern void glViewport(int x, int y, int w, int h);
	[DllImport(Lib)] static extern void glBlendFunc(int s, int d);
	[DllImport(Lib)] internal static extern void glFinish();
	[DllImport(Lib)] static extern void glRectf(float x1, float y1, float x2, float y2);
	[DllImport(Lib)] static extern void glColor4ub(byte r, byte g, byte b, byte a);
	[DllImport(Lib)] static extern void glFrustum(double l, double r, double b, double t, double n, double f);
	[DllImport(Lib)] static extern void glOrtho(double l, double r, double b, double t, double n, double f);
	[DllImport(Lib)] static extern void glMultMatrixf(float[] m);
	[DllImport(Lib)] static extern void glVertexPointer(int size, int type, int stride, IntPtr p);
	[DllImport(Lib)] static extern void glColorPointer(int size, int type, int stride, IntPtr p);
	[DllImport(Lib)] static extern void glNormalPointer(int type, int stride, IntPtr p);
	[DllImport(Lib)] static extern void glDrawArrays(int mode, int first, int count);
	[DllImport(Lib)] internal static extern void glGetFloatv(int name, float[] v);
	[DllImport(Lib)] internal static extern void glGetIntegerv(int name, int[] v);

	[DllImport(Lib, EntryPoint = "glClear")] public static extern void Clear(int mask);
	[DllImport(Lib, EntryPoint = "glMatrixMode")] public static extern void MatrixMode(int mode);
	[DllImport(Lib, EntryPoint = "glPushMatrix")] public static extern void PushMatrix();
	[DllImport(Lib, EntryPoint = "glPopMatrix")] public static extern void PopMatrix();
	[DllImport(Lib, EntryPoint = "glLoadIdentity")] public static extern void LoadIdentity();
	[DllImport(Lib, EntryPoint = "glEnable")] public static extern void Enable(int cap);
	[DllImport(Lib, EntryPoint = "glDisable")] public static extern void Disable(int cap);
	[DllImport(Lib, EntryPoint = "glEnableClientState")] public static extern void EnableClientState(int array);
	[DllImport(Lib, EntryPoint = "glDisableClientState")] public static extern void DisableClientState(int array);
	[DllImport(Lib, EntryPoint = "glLightfv")] public static extern void Lightfv(int light, int name, float[] v);
	[DllImport(Lib, EntryPoint = "glTranslatef")] public static extern void Translatef(float x, float y, float z);
	[DllImport(Lib, EntryPoint = "glRotatef")] public static extern void Rotatef(float a, float x, float y, float z);
	[DllImport(Lib, EntryPoint = "glScalef")] public static extern void Scalef(float x, float y, float z);

	/// <summary>Makes the context current on a w x h BGRA buffer whose first row is the top one.</summary>
	internal static void MakeCurrent(IntPtr buffer, int w, int h) {
		if (Context == IntPtr.Zero) {
			Context = OSMesaCreateContextExt(0x1, 24, 0, 0, IntPtr.Zero);
		}
		OSMesaMakeCurrent(Context, buffer, GL0._UNSIGNED_BYTE, w, h);
		OSMesaPixelStore(0x11, 0);
		glViewport(0, 0, w, h);
		EnableClientState(0x8074);
		Enable(0x0BE2);
		glBlendFunc(0x0302, 0x0303);
	}
	/// <summary>A filled rectangle in the colour 0xAARRGGBB.</summary>
	internal static void Rect(uint c, float x1, float y1, float x2, float y2) {
		Color4(c);
		glRectf(x1, y1, x2, y2);
	}
	public static void Frustum(float w, float h, float near, float far) {
		glFrustum(-w / 2, w / 2, -h / 2, h / 2, near, far);
	}
	public static void Ortho(float w, float h, float near, float far) {
		glOrtho(-w / 2, w / 2, -h / 2, h / 2, near, far);
	}
	/// <summary>The view from the eye towards the centre with the given up, as gluLookAt makes it.</summary>
	public static void LookAt(float ex, float ey, float ez, float cx, float cy, float cz, float ux, float uy, float uz) {
		float[] f = normalize(cx - ex, cy - ey, cz - ez);
		float[] s = normalize(f[1] * uz - f[2] * uy, f[2] * ux - f[0] * uz, f[0] * uy - f[1] * ux);
		float[] u = { s[1] * f[2] - s[2] * f[1], s[2] * f[0] - s[0] * f[2], s[0] * f[1] - s[1] * f[0] };
		glMultMatrixf(new float[] { s[0], u[0], -f[0], 0, s[1], u[1], -f[1], 0, s[2], u[2], -f[2], 0, 0, 0, 0, 1 });
		Translatef(-ex, -ey, -ez);
	}
	static float[] normalize(float x, float y, float z) {
		float l = (float) Math.Sqrt(x * x + y * y + z * z);
		return new float[] { x / l, y / l, z / l };
	}
	/// <summary>The colour 0xAARRGGBB.</summary>
	public static void Color4(uint c) {
		glColor4ub((byte) (c >> 16), (byte) (c >> 8), (byte) c, (byte) (c >> 24));
	}
	/// <summary>The colour 0xAABBGGRR.</summary>
	public static void Color4ABGR(uint c) {
		glColor4ub((byte) c, (byte) (c >> 8), (byte) (c >> 16), (byte) (c >> 24));
	}
	public static void VertexPointer(int size, short[] v) {
		Vertices = v;
	}
	public static void ColorPointer(int size, int type, int stride, uint[] c) {
		ColorSize = size;
		Colors = c;
	}
	public static void NormalPointer(sbyte[] n) {
		Normals = n;
	}
	/// <summary>Draws from the arrays last handed in, pinned while GL reads them.</summary>
	public static void DrawArrays(int mode, int first, int count) {
		List<GCHandle> pins = new List<GCHandle>();
		Func<object, IntPtr> pin = a => {
			GCHandle h = GCHandle.Alloc(a, GCHandleType.Pinned);
			pins.Add(h);
			return h.AddrOfPinnedObject();
		};
		glVertexPointer(3, 0x1402, 0, pin(Vertices));
		if (Colors != null) {
			glColorPointer(ColorSize, GL0._UNSIGNED_BYTE, 0, pin(Colors));
		}
		if (Normals != null) {
			glNormalPointer(0x1400, 0, pin(Normals));
		}
		glDrawArrays(mode, first, count);
		pins.ForEach(h => h.Free());
	}
}

public class TUMain {
	public static bool MouseL;
	public static float[] MouseW = new float[2];
	internal static int MouseX, MouseY;

	/// <summary>
	/// The point of the plane Z = z under the mouse pointer, from the current matrices and viewport:
	/// projected, its x and y must equal the pointer's, two linear equations in X and Y.
	/// </summary>
	public static void UnProjectMouse(float z) {
		float[] p = new float[16], m = new float[16];
		int[] v = new int[4];
		GL1.glGetFloatv(0x0BA7, p);
		GL1.glGetFloatv(0x0BA6, m);
		GL1.glGetIntegerv(0x0BA2, v);
		double nx = (MouseX + 0.5 - v[0]) * 2 / v[2] - 1;
		double ny = (v[3] - MouseY - 0.5 - v[1]) * 2 / v[3] - 1;
		double[,] a = new double[4, 4];
		for (int r = 0; r < 4; r++) {
			for (int c = 0; c < 4; c++) {
				for (int k = 0; k < 4; k++) {
					a[r, c] += p[k * 4 + r] * m[c * 4 + k];
				}
			}
		}
		double[] e = new double[4], f = new double[4];
		for (int c = 0; c < 4; c++) {
			e[c] = a[0, c] - nx * a[3, c];
			f[c] = a[1, c] - ny * a[3, c];
		}
		e[3] += e[2] * z;
		f[3] += f[2] * z;
		double d = e[0] * f[1] - e[1] * f[0];
		MouseW[0] = (float) ((e[1] * f[3] - e[3] * f[1]) / d);
		MouseW[1] = (float) ((e[3] * f[0] - e[0] * f[3]) / d);
	}
}

public class TUPrimitive {
	/// <summary>
	/// Each line a triangle strip of n-value vertices, as one triangle list; every other
	/// triangle's first two vertices are swapped so that all keep their winding.
	/// </summary>
	public static short[] deployStrip(short[][] strips, int n) {
		List<short> ret = new List<short>();
		foreach (short[] s in strips) {
			for (int i = 0; i + 2 < s.Length / n; i++) {
				int[] order = i % 2 == 0 ? new int[] { i, i + 1, i + 2 } : new int[] { i + 1, i, i + 2 };
				foreach (int k in order) {
					for (int j = 0; j < n; j++) {
						ret.Add(s[k * n + j]);
					}
				}
			}
		}
		return ret.ToArray();
	}
	/// <summary>Each triangle's face normal, 127 long, once per vertex.</summary>
	public static T[] createNormalPlane<T>(short[] va) {
		T[] ret = new T[va.Length];
		for (int i = 0; i + 8 < va.Length; i += 9) {
			double ax = va[i + 3] - va[i], ay = va[i + 4] - va[i + 1], az = va[i + 5] - va[i + 2];
			double bx = va[i + 6] - va[i], by = va[i + 7] - va[i + 1], bz = va[i + 8] - va[i + 2];
			double[] c = { ay * bz - az * by, az * bx - ax * bz, ax * by - ay * bx };
			double l = Math.Sqrt(c[0] * c[0] + c[1] * c[1] + c[2] * c[2]) / 127;
			for (int j = 0; j < 9; j++) {
				ret[i + j] = (T) Convert.ChangeType(Math.Round(l == 0 ? 0 : c[j % 3] / l), typeof(T));
			}
		}
		return ret;
	}
}
}

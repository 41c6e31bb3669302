/*
 * Wraps one model loaded from a folder's vertex and colour tables, with normals built from its
 * vertices. It draws the model as triangles under a pushed and popped matrix, and Normal decides
 * whether normals are sent.
 */
using jp.netgamers.free.tugame;
using jp.netgamers.free.tuogl;

class MyPrimitive {
	public short[] va;
	public uint[] ca;
	public sbyte[] na;
	public static bool Normal;

	public MyPrimitive(string path) {
		va = TUPrimitive.deployStrip(TUAssets.readTSV<short>(path + "/vertex.tsv"), 3);
		ca = TUAssets.readTSVArray<uint>(path + "/color.tsv");
		na = TUPrimitive.createNormalPlane<sbyte>(va);
	}
	public void draw(float x, float y, float z, float a) {
		if (Normal) {
			GL1.NormalPointer(na);
		}
		GL1.VertexPointer(3, va);
		GL1.ColorPointer(4, GL0._UNSIGNED_BYTE, 0, ca);
		GL1.PushMatrix();
		GL1.Translatef(x, y, z);
		GL1.Rotatef(a, 0, 0, 1);
		GL1.DrawArrays(GL0._TRIANGLES, 0, va.Length / 3);
		GL1.PopMatrix();
	}
	/// <summary>
	/// Scale and offset apply after rotation, so the offset v is also stretched by s along the
	/// rotated x.
	/// </summary>
	public void draw(float x, float y, float z, float a, float s, float v, float w) {
		if (Normal) {
			GL1.NormalPointer(na);
		}
		GL1.VertexPointer(3, va);
		GL1.ColorPointer(4, GL0._UNSIGNED_BYTE, 0, ca);
		GL1.PushMatrix();
		GL1.Translatef(x, y, z);
		GL1.Rotatef(a, 0, 0, 1);
		GL1.Scalef(s, 1, 1);
		GL1.Translatef(v, w, 0);
		GL1.DrawArrays(GL0._TRIANGLES, 0, va.Length / 3);
		GL1.PopMatrix();
	}
}

using UnityEngine;

/// <summary>
/// 3次ベジエ曲線 (始点 p0、制御点 p1・p2、終点 p3)
/// </summary>
public class Bezier
{
	private Vector2 p0;
	private Vector2 p1;
	private Vector2 p2;
	private Vector2 p3;

	public Bezier(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		this.p0 = p0;
		this.p1 = p1;
		this.p2 = p2;
		this.p3 = p3;
	}

	/// <summary>
	/// t (0..1) の位置を返す
	/// </summary>
	public Vector3 GetPointAtTime(float t)
	{
		float u = 1f - t;
		Vector2 p = u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
		return new Vector3(p.x, p.y, 0f);
	}
}

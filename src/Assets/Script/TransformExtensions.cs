/*
 * Extension shortcuts for reading and writing a Transform's position, local position, scale and
 * rotation. Setters that change one axis copy the Vector3, edit the copy and assign it back,
 * because position and localScale return copies that can't be changed in place.
 */
using UnityEngine;

public static class TransformExtensions
{
	public static Vector3 GetPosition(this Transform tf)
	{
		return tf.position;
	}
	public static float GetPosX(this Transform tf)
	{
		return tf.position.x;
	}
	public static float GetPosY(this Transform tf)
	{
		return tf.position.y;
	}
	public static float GetLocalPosY(this Transform tf)
	{
		return tf.localPosition.y;
	}
	/// <summary>
	/// Space.World writes position; any other value writes localPosition.
	/// </summary>
	public static void SetPosition(this Transform tf, Vector3 pos, Space space = Space.World)
	{
		if( space == Space.World) tf.position = pos;
		else tf.localPosition = pos;
	}
	/// <summary>
	/// Replaces all three world axes. z falls back to 0 when omitted, so the current z is not kept.
	/// </summary>
	public static void SetPosition(this Transform tf, float x, float y, float z = 0)
	{
		Vector3 pos = tf.position;
		pos.x = x;
		pos.y = y;
		pos.z = z;
		tf.position = pos;
	}
	public static void SetX(this Transform tf, float x)
	{
		Vector3 pos = tf.position;
		pos.x = x;
		tf.position = pos;
	}
	public static void SetY(this Transform tf, float y)
	{
		Vector3 pos = tf.position;
		pos.y = y;
		tf.position = pos;
	}
	public static void SetLocalPosition(this Transform tf, Vector3 pos)
	{
		tf.localPosition = pos;
	}
	public static void SetLocalY(this Transform tf, float y)
	{
		Vector3 pos = tf.localPosition;
		pos.y = y;
		tf.localPosition = pos;
	}
	public static void SetLocalZ(this Transform tf, float z)
	{
		Vector3 pos = tf.localPosition;
		pos.z = z;
		tf.localPosition = pos;
	}

	public static Vector3 GetScale(this Transform tf)
	{
		return tf.localScale;
	}
	public static float GetScaleX(this Transform tf)
	{
		return tf.localScale.x;
	}
	public static float GetScaleY(this Transform tf)
	{
		return tf.localScale.y;
	}
	public static void SetScale(this Transform tf, float scale)
	{
		tf.localScale = Vector3.one * scale;
	}
	public static void SetScale(this Transform tf, Vector3 scale)
	{
		tf.localScale = scale;
	}
	public static void SetScaleX(this Transform tf, float x)
	{
		Vector3 scale = tf.localScale;
		scale.x = x;
		tf.localScale = scale;
	}
	public static void SetScaleY(this Transform tf, float y)
	{
		Vector3 scale = tf.localScale;
		scale.y = y; 
		tf.localScale = scale;
	}
	/// <summary>
	/// Sets the z scale to 1, whatever it was before.
	/// </summary>
	public static void SetScale(this Transform tf, float x, float y)
	{
		tf.localScale = new Vector3(x, y, 1);
	}

	public static Vector3 GetRotation(this Transform tf)
	{
		return tf.rotation.eulerAngles;
	}
	public static void SetRotation(this Transform tf, Vector3 rot, Space space = Space.World)
	{
		if( space == Space.Self) tf.localRotation = Quaternion.Euler(rot);
		else tf.rotation = Quaternion.Euler(rot);
	}
	/// <summary>
	/// Maps the z Euler angle from 0..360 into -180..180; for example, 270 becomes -90 and 180
	/// becomes -180.
	/// </summary>
	public static float GetRotation2D(this Transform tf, Space space = Space.World)
	{
		float rot = (space == Space.Self) ? tf.localRotation.eulerAngles.z : tf.rotation.eulerAngles.z;
		if( rot >= 180) rot -= 360;
		return rot;
	}
	/// <summary>
	/// Rotates about the z axis only, which clears any x and y rotation.
	/// </summary>
	public static void SetRotation2D(this Transform tf, float rot, Space space = Space.World)
	{
		if( space == Space.Self) tf.localRotation = Quaternion.Euler(Vector3.forward * rot);
		else tf.rotation = Quaternion.Euler(Vector3.forward * rot);
	}
}

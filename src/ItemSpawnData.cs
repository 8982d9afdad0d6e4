/*
 * Keeps an item's key with its position and rotation as plain float arrays. The position and
 * rotation properties build a new Vector3 and Quaternion from them on each read, in x, y, z, w
 * order.
 */
using System;
using UnityEngine;

// Where an item of a machine lies, kept in the save data
[Serializable]
public class ItemSpawnData
{
	public string key;
	/// <summary>
	/// Three floats, x, y and z. Only the constructor fills this array.
	/// </summary>
	private float[] _position;
	private float[] _rotation;

	public Vector3 position {
		get { return new Vector3(_position[0], _position[1], _position[2]); }
	}

	public Quaternion rotation {
		get { return new Quaternion(_rotation[0], _rotation[1], _rotation[2], _rotation[3]); }
	}

	public ItemSpawnData(string key, Vector3 position, Quaternion rotation)
	{
		this.key = key;
		_position = new float[] { position.x, position.y, position.z };
		_rotation = new float[] { rotation.x, rotation.y, rotation.z, rotation.w };
	}
}

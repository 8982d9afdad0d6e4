/*
 * Two plain structs copy the components of a Vector3 or Quaternion field by field. They convert
 * both ways implicitly, so a save field can take or give the Unity type directly.
 */
using System;
using UnityEngine;

// A Vector3 that the save data's formatter can write
[Serializable]
public struct SerializableVector3 {
  public float x;
  public float y;
  public float z;

  public SerializableVector3(float x, float y, float z) {
    this.x = x;
    this.y = y;
    this.z = z;
  }

  /// <summary>
  /// Lets code write Vector3 v = saved, with no explicit cast.
  /// </summary>
  public static implicit operator Vector3(SerializableVector3 value) {
    return new Vector3(value.x, value.y, value.z);
  }

  public static implicit operator SerializableVector3(Vector3 value) {
    return new SerializableVector3(value.x, value.y, value.z);
  }
}

// A Quaternion that the save data's formatter can write
[Serializable]
public struct SerializableQuaternion {
  public float x;
  public float y;
  public float z;
  public float w;

  public SerializableQuaternion(float x, float y, float z, float w) {
    this.x = x;
    this.y = y;
    this.z = z;
    this.w = w;
  }

  /// <summary>
  /// The components come back as stored; the quaternion is not normalized.
  /// </summary>
  public static implicit operator Quaternion(SerializableQuaternion value) {
    return new Quaternion(value.x, value.y, value.z, value.w);
  }

  public static implicit operator SerializableQuaternion(Quaternion value) {
    return new SerializableQuaternion(value.x, value.y, value.z, value.w);
  }
}

using UnityEngine;

// What receives the trigger messages of another object's collider
public interface ICollisionForwarder {
  void OnColliderTriggerEnter(CollisionPair pair);
  void OnColliderTriggerExit(CollisionPair pair);
  void OnColliderTriggerStay(CollisionPair pair);
}

// The collider (by its index at the receiver) and the collider that touched it
public class CollisionPair {
  public int index;
  public Collider target;

  public CollisionPair(int index, Collider target) {
    this.index = index;
    this.target = target;
  }
}

// Passes its object's trigger messages to a delegate
public class CollisionForwarder : MonoBehaviour {
  public int index;
  public ICollisionForwarder collisionDelegate;

  void OnTriggerEnter(Collider other) {
    if(collisionDelegate != null) { collisionDelegate.OnColliderTriggerEnter(new CollisionPair(index, other)); }
  }

  void OnTriggerExit(Collider other) {
    if(collisionDelegate != null) { collisionDelegate.OnColliderTriggerExit(new CollisionPair(index, other)); }
  }

  void OnTriggerStay(Collider other) {
    if(collisionDelegate != null) { collisionDelegate.OnColliderTriggerStay(new CollisionPair(index, other)); }
  }
}

using UnityEngine;

namespace Bribedex {
public class EditorRenderer : MonoBehaviour {

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
}
}

/*
 * Destroys whichever of the two targets are set; either may be left empty. Unity delays the
 * destruction until the end of the frame.
 */
using UnityEngine;

public class DestroyObject : EventReceiver {
    /// <summary>
    /// Destroy this object
    /// </summary>
    public Object objectToDestroy;
    public GameObject gameObjectToDestroy;

    public override void Trigger() {
        if (objectToDestroy != null) {
            GameObject.Destroy(objectToDestroy);
        }

        if (gameObjectToDestroy != null)
        {
            GameObject.Destroy(gameObjectToDestroy);
        }
    }
}

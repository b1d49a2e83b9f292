using DG.Tweening;
using UnityEngine;


/// the basic animation for the mules and the final mule
public class Platform : MonoBehaviour {

    public bool isFinal;
    public bool isMoving;
    public float minX, maxX, speed;

    private int state = 0;

    public void Start () {
        if (isMoving) {
            transform.position = new Vector3(minX, transform.position.y);
            animate();
        }
    }

    /// <summary>
    /// Moves back and forth between minX and maxX forever, each leg taking speed seconds; state
    /// says which end is next.
    /// </summary>
    private void animate() {
        Vector3 nextPoint;
        if(state == 0) {
            nextPoint = new Vector3(maxX, transform.position.y);
            state = 1;
        } else {
            nextPoint = new Vector3(minX, transform.position.y);
            state = 0;
        }
        transform.DOMove(nextPoint, speed).SetEase(Ease.Linear).OnComplete(animate);
    }

    /// <summary>
    /// Parenting moves the frog along with a moving platform.
    /// </summary>
    public virtual void addPlayer(FrogJumper player) {
        // make the frog child of the current mule for correct positioning
        player.transform.parent = transform;
    }
}

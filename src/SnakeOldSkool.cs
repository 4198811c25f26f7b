/*
 * Runs a grid snake game. Update keeps the last non-zero input direction and steps the snake once
 * every updateEvery seconds. Each step adds a head part one unit ahead and drops the tail part
 * unless the new head overlaps a collider. Overlapping a collider parented to this object destroys
 * the snake; any other collider is destroyed as food, and the snake grows by one. DrawSnake then
 * places the head, the tail and a lazily grown pool of body objects along the part list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnakeOldSkool : MonoBehaviour {
    public class SnakePart {
        public Vector3 position;
        public Vector3 direction;
        public SnakePart(Vector3 pos, Vector3 dir) {
            position = pos;
            direction = dir;
        }
    }
    public GameObject head;
    public GameObject body;
    public GameObject tail;
    /// <summary>
    /// Index 0 is the head and the last entry is the tail; each entry between is drawn with
    /// bodyparts[i - 1].
    /// </summary>
    List<SnakePart> snake;
    List<GameObject> bodyparts;
    /// <summary>
    /// Starts at 0, so the first frame runs every tick up to the current time.
    /// </summary>
    float nextTick;
    public float updateEvery = 1;
    Vector3 move = Vector3.zero;

    void Start () {
        snake = new List<SnakePart>();
        bodyparts = new List<GameObject>();
        move = Vector3.up;
        snake.Add(new SnakePart(Vector3.zero, Vector3.up)); //Head is always added as first part
        snake.Add(new SnakePart(Vector3.zero, Vector3.up));
        snake.Add(new SnakePart(Vector3.zero, Vector3.up));
        snake.Add(new SnakePart(Vector3.zero, Vector3.up));
        snake.Add(new SnakePart(Vector3.zero, Vector3.up));
        head.transform.parent = transform;
        tail.transform.parent = transform;
    }
	
	void Update () {
        // Both raw axes can be non-zero at once, which gives a diagonal step.
        var v = new Vector3(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"), 0);
        if (v != Vector3.zero)
            move = v;
        if (Time.timeScale == 0 && updateEvery <= 0)
            return;
        // Catches up missed ticks; the snake moves only on ticks.
        while (Time.time > nextTick) {
            UpdateSnake();
            nextTick += updateEvery;
        }
    }

    void UpdateSnake () {
		// The head advances one unit a step.
		Vector3 newHeadPosition = snake[0].position + move * 1;
        snake.Insert(0, new SnakePart(newHeadPosition, move)); //position is where the head will be next, direction is where it is now
        // Skipping the removal leaves one more part, so five parts become six.
        if (!isEatingFood(newHeadPosition))
            snake.RemoveAt(snake.Count - 1);
        DrawSnake();
    }

    bool isEatingFood (Vector3 point) {
        Collider[] cols = Physics.OverlapSphere(point, 0.4f);
        if (cols.Length > 0) {
            // If any overlapping collider is one of the snake's own parts, the whole snake is
            // destroyed.
            if (System.Array.Exists(cols, c => c.transform.parent == transform)) {
                Destroy(gameObject);
                return false;
            }
            else {
                // Everything else overlapping the new head spot is eaten.
                foreach (Collider col in cols)
                    Destroy(col.gameObject);
                return true;
            }
        }
        return false;
    }

    void DrawSnake () {
        for (int i = 0; i < snake.Count; i++) {
            if (i == 0) {
                head.transform.position = snake[i].position;
                // Looking at the point one direction ahead turns the head toward its direction of
                // travel.
                head.transform.LookAt(head.transform.position + snake[i].direction);
            } else if (i == snake.Count - 1) {
                tail.transform.position = snake[i].position;
                tail.transform.LookAt(tail.transform.position + snake[i].direction);
            } else {
                // Body objects are created in index order, so the pool only ever grows by the one
                // missing entry.
                if (i - 1 == bodyparts.Count) { //If there is no body part for this, generate one
                    var go = (GameObject)Instantiate(body, Vector3.zero, Quaternion.identity);
                    go.transform.parent = transform;
                    bodyparts.Add(go);
                }
                bodyparts[i - 1].active = true;
                bodyparts[i - 1].transform.position = snake[i].position;
                bodyparts[i - 1].transform.LookAt(bodyparts[i - 1].transform.position + snake[i].direction);
            }
        }
        // Hides pool entries past the current body count: five parts use bodyparts 0 to 2, and
        // entries from 3 on are deactivated.
        if (snake.Count > 2) {
            for (int i = snake.Count - 2; i < bodyparts.Count; i++) {
                bodyparts[i].active = false;
            }
        }
    }
}

/*
 * Keeps a fixed ring of ten SpriteRenderer copies of a prefab, shared statically. Init must be
 * called before any other method, since queue is null until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyPool : MonoBehaviour {

    const int DEFAULT_POOL_SIZE = 10;
    

    public static Queue<SpriteRenderer> queue;
    public static void Init(GameObject prefab) {
        queue = new Queue<SpriteRenderer>();

        for (int i = 0; i < DEFAULT_POOL_SIZE; i++) {
            GameObject go = Instantiate(prefab);
            queue.Enqueue(go.GetComponent<SpriteRenderer>());
            go.SetActive(false);
        }
        prefab.SetActive(false);
    }


    public static void SetColor(Color c) {
        foreach (var notePiece in queue) {
            notePiece.color = c;
        }
    }

    public static void Spawn(Vector3 pos, Transform parent)
    {        
        // Dequeues and re-enqueues the same piece, so spawns cycle through all ten in order and
        // the eleventh reuses the first even if it is still visible.
        SpriteRenderer notePiece = queue.Dequeue();
        notePiece.gameObject.SetActive(true);
        notePiece.transform.position = pos;
        // Rotate is relative, so each reuse adds to the rotation already applied.
        notePiece.transform.Rotate(Vector3.up * Random.Range(0, 360));
        notePiece.transform.SetParent(parent, true);
        queue.Enqueue(notePiece);
    }   

    public static void Reset() {
        foreach (var notePiece in queue) {
            notePiece.gameObject.SetActive(false);
        }        
    }

    public static void Hide(float y) {
        foreach (var notePiece in queue) {
            if (notePiece.transform.position.y < y + 1f) {
                notePiece.gameObject.SetActive(false);
            }
        }
    }
}

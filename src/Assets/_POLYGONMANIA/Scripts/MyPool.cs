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
        SpriteRenderer go = queue.Dequeue();
        go.gameObject.SetActive(true);
        go.transform.position = pos;
        go.transform.Rotate(Vector3.up * Random.Range(0, 360));
        go.transform.SetParent(parent, true);
        queue.Enqueue(go);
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

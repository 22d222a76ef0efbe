/*
 * At start, splits this object's child trees into square blocks. Every few seconds it shows the
 * blocks whose centre is within dist of the main camera and hides the rest. Each block is an empty
 * GameObject under a shared parent, and its trees are reparented into it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreesLod : MonoBehaviour
{
    private struct TreesBlock
    {
        private Transform this_t;

        /// <summary>
        /// A tree is claimed when its x and z lie within size of p, so a block spans 2 * size; a
        /// tree on a shared edge ends up in the last block built. New blocks start hidden, and
        /// empty ones are destroyed.
        /// </summary>
        public TreesBlock(Vector3 p, Transform[] all, float size)
        {
            this_t = new GameObject().transform;
            this_t.position = p;
            this_t.SetParent(parent_obj);

            foreach (var obj in all)
            {
                Vector3 pos = obj.position - this_t.position;
                if (Mathf.Abs(pos.x) <= size && Mathf.Abs(pos.z) <= size)
                    obj.SetParent(this_t);
            }
            SetActive(false);
            this_t.gameObject.name = "treesBlocs pos = " + this_t.position;
            if (GetCount() == 0)
                DestroyObj();
        }

        public void SetActive(bool v)
        {
            this_t.gameObject.SetActive(v);
        }

        public Vector3 GetPos()
        {
            return this_t.position;
        }

        public int GetCount()
        {
            return this_t.childCount;
        }

        public void DestroyObj()
        {
            Destroy(this_t.gameObject);
        }
    }

    const float worldSize = 1500;
    public float blockSize = 100;
    public float dist = 300;
    /// <summary>
    /// Set in Start before any block is built, because the block constructor parents to it.
    /// </summary>
    static Transform parent_obj;

    float timer;
    float intr = 0.3f;
    Transform[] trees;
    List<TreesBlock> blocks;

    void Start()
    {
        // intr is taken from dist before the lodBias scaling below, e.g. dist 300 gives 1.8
        // seconds. The random starting timer brings the first check forward by a random part of
        // that.
        intr = 0.3f * (dist / 50);
        timer = intr * Random.value;
        parent_obj = new GameObject().transform;
        parent_obj.name = "TreesLod_" + transform.name;
        blockSize *= QualitySettings.lodBias;
        dist *= QualitySettings.lodBias;

        blocks = new List<TreesBlock>();
        trees = new Transform[transform.childCount];

        for (int i = 0; i < transform.childCount; i++)
        {
            trees[i] = transform.GetChild(i);
        }

        // With blockSize 100 the step is 200, giving 15 centres per axis from -1500 to 1300 and
        // 225 candidate blocks.
        for (float x = -worldSize; x < worldSize; x += blockSize * 2)
            for (float y = -worldSize; y < worldSize; y += blockSize * 2)
            {
                TreesBlock bl = new TreesBlock(new Vector3(x, 0, y), trees, blockSize);

                if (bl.GetCount() > 0)
                    blocks.Add(bl);
            }
    }


    void Update()
    {
        // A frame longer than intr does not advance the timer. A missing camera returns before the
        // reset, so the check runs as soon as a camera exists.
        if (Time.deltaTime < intr)
            timer += Time.deltaTime;
        if (timer < intr)
            return;
        if (Camera.main == null)
            return;

        timer = 0;

        foreach (var bl in blocks)
        {
            bl.SetActive(Vector3.Distance(bl.GetPos(), Camera.main.transform.position) < dist);
        }
    }
}

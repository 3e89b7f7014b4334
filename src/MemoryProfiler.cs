/*
 * Memory-inspection tool that writes scene contents to the log on key presses. Update counts
 * frames and reads the keyboard only every 30th frame. P lists textures on active, visible
 * renderers, O lists all textures, S lists audio clips and M lists meshes. Each listing
 * deduplicates by name, sorts by the recorded size and logs totals. PrintMeshes also keeps its
 * per-name tally between calls, so each press reports what changed since the previous one.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MemoryProfiler : MonoBehaviour {
    /// <summary>
    /// Pairs a size with its log line; CompareTo orders ascending by size, so List.Sort logs the
    /// smallest first, and the cast throws InvalidCastException for any other type.
    /// </summary>
    private class MemoryItem : IComparable {
        public float size;
        public string desc;

        public MemoryItem(float s, string d) {
            this.size = s;
            this.desc = d;
        }

        public int CompareTo(object otherObj) {
            MemoryItem other = (MemoryItem)otherObj;
            if(this.size > other.size) return 1;
            if(this.size < other.size) return -1;
            return 0;
        }
    }


	/// <summary>
	/// Starting from 0, this reaches 30 on the 30th frame, where 30 &gt; 30 fails, so keys are read
	/// then and the count resets; polling happens once every 30 frames.
	/// </summary>
	int framesSinceLastInput = 0;
	int minFramesBetweenInput = 30;
	int framesSinceLastPrint = 0;
	bool printingRepeat = false;
    /// <summary>
    /// Previous PrintMeshes tally of name to count; null until the first mesh listing, which
    /// suppresses the diff on that call.
    /// </summary>
    Dictionary<string, int> lastMeshes = null;


	// Use this for initialization
	void Start () {
	}

    void Update() {
        framesSinceLastInput++;
        framesSinceLastPrint++;
        // With printingRepeat set, the full texture list reprints every 21st frame, since the
        // counter must exceed 20 before resetting.
        if (framesSinceLastPrint > 20 && printingRepeat) {
            PrintTextures(false);
            framesSinceLastPrint = 0;
        }
        if (minFramesBetweenInput > framesSinceLastInput) {
            // Not time to get user input yet
            return;
        }

        // Reset delay and allow for user input
        framesSinceLastInput = 0;

        float totalBytes = 0.0f;
        int totalBytesCount = 0;

        // GetKey reports a held key, so holding P prints on every polling frame, and several held
        // keys each print in the same pass.
        if (Input.GetKey(KeyCode.P)) {
            // print stack of active
            PrintTextures(true);
        }
        if (Input.GetKey(KeyCode.S)) {
            PrintSounds();
        }
        if (Input.GetKey(KeyCode.M)) {
            PrintMeshes();
        }
        if (Input.GetKey(KeyCode.O)) {
            PrintTextures(false);
        }
    }


    void PrintSounds() {
        // Used only as a set of names already listed; IndexOfKey below 0 means unseen, so the
        // first clip met under a name is the one reported.
        SortedList texList = new SortedList();
        List<MemoryItem> itemList = new List<MemoryItem>();

        int textureCount = 0;
        int textureCountBytes = 0;
        GameObject[] allGos = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
        foreach (GameObject go in allGos) {
            AudioSource asrc = go.GetComponent<AudioSource>();
            if (asrc != null) {
                AudioClip g = asrc.clip;
                if(g != null && texList.IndexOfKey(g.name) < 0){
                    float totalImplicatedBytes = 0.0f;
                    textureCount++;

                    string desc = "" + totalImplicatedBytes + "kb, " + g.name;
                    texList.Add(g.name, g.name);
                    itemList.Add(new MemoryItem(totalImplicatedBytes, desc));
                }
            }
        }
        
        // sort them
        itemList.Sort();
        foreach (MemoryItem m in itemList) {
            Debug.Log(m.desc);
        }

        // The count is of distinct clip names, not of AudioSources.
        Debug.Log("count = " + textureCount + ", total kb:" + textureCountBytes);
    }

    void PrintTextures(bool activeOnly) {
        SortedList texList = new SortedList();
        List<MemoryItem> itemList = new List<MemoryItem>();

        float textureTotalBytes = 0.0f;
        int textureCount = 0;
        int textureVisible = 0;
        int textureCountBytes = 0;
        GameObject[] allGos = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
        foreach (GameObject go in allGos) {
            // With activeOnly false, every object found is considered regardless of its active
            // flag.
            if (go.active || !activeOnly) {
                if (go.renderer != null &&
                        go.renderer.sharedMaterial != null &&
                        go.renderer.sharedMaterial.GetTexture("_MainTex") != null) {

                    // Textures are deduplicated by the name of the material's _MainTex. Under
                    // activeOnly, a texture first met on an invisible renderer is not recorded, so
                    // a later visible object using it can still be listed.
                    if (texList.IndexOfKey(go.renderer.sharedMaterial.GetTexture("_MainTex").name) < 0){
                        if (go.renderer.isVisible) {
                            textureVisible++;
                        }
                        // && binds tighter than ||, so this reads (activeOnly && visible) ||
                        // !activeOnly.
                        if (activeOnly && go.renderer.isVisible || !activeOnly) {
                            float totalImplicatedBytes = 0.0f;
                            textureCount++;

                            string desc = "" + totalImplicatedBytes + "kb, " +
                                    go.renderer.sharedMaterial.mainTexture.width + "x" + go.renderer.sharedMaterial.mainTexture.height
                                    + " - " + go.renderer.sharedMaterial.GetTexture("_MainTex").name +
                                    ", mat = " + go.renderer.sharedMaterial.name + " (visible=" + go.renderer.isVisible + "), shader: " +
                                    go.renderer.sharedMaterial.shader.name;
                            texList.Add(go.renderer.sharedMaterial.GetTexture("_MainTex").name,
                                        go.renderer.sharedMaterial.GetTexture("_MainTex").name);
                            itemList.Add(new MemoryItem(totalImplicatedBytes, desc));
                            // Adds pixel counts, not bytes: a 512x256 texture adds 131072, which
                            // is why the log labels it total pixels.
                            textureTotalBytes += go.renderer.sharedMaterial.mainTexture.width * go.renderer.sharedMaterial.mainTexture.height;
                        }
                    }
                }
            }
        }
        // sort them
        itemList.Sort();
        foreach (MemoryItem m in itemList) {
            Debug.Log(m.desc);
        }

        // "{0:#,#}" inserts group separators, e.g. 131072 prints as 131,072; a total of zero
        // formats as an empty string.
        Debug.Log("count = " + textureCount + ", total kb:" + textureCountBytes + ", total pixels = " + 
            string.Format("{0:#,#}", textureTotalBytes) + "   (" + textureTotalBytes + ")");
        Debug.Log("count visible = " + textureVisible);
    }

    void PrintMeshes() {
        // Keyed by the MeshFilter's name, which Unity takes from its GameObject rather than from
        // the mesh asset, so objects sharing a name share one tally.
        Dictionary<string, int> meshAndCount = new Dictionary<string, int>();
        List<MemoryItem> itemList = new List<MemoryItem>();

        int meshCount = 0;
        int meshCountBytes = 0;
        GameObject[] allGos = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
        foreach (GameObject go in allGos) {

            MeshFilter mf = go.GetComponent<MeshFilter>();
            if(mf != null) {

                // A new name is seeded with 0 so the increment below gives 1 on first sighting.
                if(!meshAndCount.ContainsKey(mf.name)) {
                    meshAndCount.Add(mf.name, 0);
                }
                meshAndCount[mf.name] = meshAndCount[mf.name] + 1;

                float totalImplicatedBytes = 0.0f;
                // Counts every MeshFilter, including repeats of a name, unlike the texture and
                // sound listings.
                meshCount++;

                string desc = "" + totalImplicatedBytes + "kb, " + mf.name;
                itemList.Add(new MemoryItem(totalImplicatedBytes, desc));
            }
        }
        // sort them
        itemList.Sort();
        foreach (MemoryItem m in itemList) {
            Debug.Log(m.desc);
        }


        Debug.Log("Meshes found: " + meshCount + ", total kb:" + meshCountBytes);
        // Only names present now are walked, so names that disappeared since the last snapshot are
        // not reported.
        if (lastMeshes != null) {
            foreach (string s in meshAndCount.Keys) {
                if (!lastMeshes.ContainsKey(s)) {
                    Debug.Log("New mesh from last snapshot " + s);
                }
                else {
                    if (lastMeshes[s] != meshAndCount[s]) {
                        Debug.Log("Mesh count change for " + s + ", was " + lastMeshes[s] + ", is now " + meshAndCount[s]);
                    }
                }
            }

        }
        // Replaces the snapshot: if Tree had 3 last time and 5 now, this call logged "was 3, is
        // now 5" and stores 5 for the next press.
        lastMeshes = meshAndCount;
    }
}

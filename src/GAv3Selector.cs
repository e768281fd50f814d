/*
 * When it wakes, clones the object assigned to GAv3_common.
 */
using UnityEngine;

public class GAv3Selector : MonoBehaviour {
    public GameObject GAv3_common;
    public GameObject GAv3_kakao;

    void Awake() {
        Instantiate(GAv3_common);
    }
}

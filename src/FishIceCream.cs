/*
 * At Start, activates only the first step object and deactivates every other entry in steps.
 */
using UnityEngine;

public class FishIceCream : MonoBehaviour {

    public GameObject[] steps = new GameObject[7];

    void Start()
    {
        InitAllStep();
    }

    // 初始化所有步骤
    private void InitAllStep()
    {
        for (int i = 0; i < steps.Length; i++)
        {
            steps[i].SetActive(i == 0);
        }
    }
}

using UnityEngine;

public class FlowerIceCream : MonoBehaviour
{
    public GameObject[] steps = new GameObject[7];
    // Start is called before the first frame update
    void Start()
    {
        InitAllStep();
    }

    private void InitAllStep()
    {
        for (int i = 0; i < steps.Length; i++)
        {
            steps[i].SetActive(i == 0);
        }
    }
}

/*
 * Steps through a list of named example groups with the left and right arrow keys, showing one
 * group at a time. Next and Previous deactivate every object of the current group, move the index
 * by one, activate the new group's objects, and show its name in the Text. Both stop at the ends
 * instead of wrapping, and Start calls Next once to show the first group.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry: the objects that are switched on and off together, and the label shown for them.
/// </summary>
[System.Serializable]
public class Example
{
    public GameObject[] objects;
    public string name;
}

public class U10PS_ExampleReview : MonoBehaviour {

    public Text exampleName;
    public Example[] examples;

    /// <summary>
    /// -1 means nothing is shown yet, so Start's call to Next moves to 0 and skips the disable
    /// step.
    /// </summary>
    private int currentIndex = -1;

    void Start()
    {
        Next();
    }

	public void Update ()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Previous();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            Next();
        }
	}

    public void Next()
    {
        if (currentIndex + 1 >= examples.Length)
            return;

        //disable the current presentation
        if (currentIndex != -1)
        {
            for (int i = 0; i < examples[currentIndex].objects.Length; i++)
            {
                examples[currentIndex].objects[i].gameObject.SetActive(false);
            }
        }

        //Go to next current presentation
        currentIndex++;

        //Enable the current presentation
        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {
            examples[currentIndex].objects[i].gameObject.SetActive(true);
        }

        exampleName.text = examples[currentIndex].name;
    }

    public void Previous()
    {
        if (currentIndex - 1 < 0)
            return;

        //disable the current presentation
        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {
            examples[currentIndex].objects[i].gameObject.SetActive(false);
        }

        //Go to previous presentation
        currentIndex--;

        //Enable the current presentation
        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {
            examples[currentIndex].objects[i].gameObject.SetActive(true);
        }

        exampleName.text = examples[currentIndex].name;
    }

}

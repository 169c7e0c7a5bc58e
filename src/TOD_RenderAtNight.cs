/*
 * Keeps the attached Renderer visible only while TOD_Sky.Instance reports night; the check at
 * Start makes the first frame correct, and it repeats every frame.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class TOD_RenderAtNight : MonoBehaviour
{
    private Renderer rendererComponent;

    // Use this for initialization
    protected void Start()
    {
        rendererComponent = GetComponent<Renderer>();
        rendererComponent.enabled = TOD_Sky.Instance.IsNight;
    }

    // Update is called once per frame
    protected void Update()
    {
        rendererComponent.enabled = TOD_Sky.Instance.IsNight;
    }
}

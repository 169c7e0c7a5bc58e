/*
 * Shows the attached Renderer only while TOD_Sky.Instance reports day, switching it instantly with
 * no fade, both at Start and every frame.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class TOD_RenderAtDay : MonoBehaviour
{
    private Renderer rendererComponent;

    // Use this for initialization
    protected void Start()
    {
        rendererComponent = GetComponent<Renderer>();
        rendererComponent.enabled = TOD_Sky.Instance.IsDay;
    }

    // Update is called once per frame
    protected void Update()
    {
        rendererComponent.enabled = TOD_Sky.Instance.IsDay;
    }
}

/*
 * Each frame, publishes a transform's forward direction as the global shader vector _FakeLight1 or
 * _FakeLight2, chosen by isSecond; the context menu runs it in the editor.
 */
using UnityEngine;

public class FakeLightUpdate : MonoBehaviour
{
    public bool isSecond;
    public Transform fakeLight;
    private void Update()
    {
        SetPos();
    }

    [ContextMenu("UpdateNow")]
    public void SetPos()
    {
        if (!isSecond)
            Shader.SetGlobalVector("_FakeLight1", fakeLight.transform.forward);
        else
            Shader.SetGlobalVector("_FakeLight2", fakeLight.transform.forward);
    }
}

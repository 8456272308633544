using UnityEngine;

/// <summary>
/// Pooled "+" shown over a soldier whose squad can join the selected one. It bobs up and down while
/// the pool drives its Update.
/// </summary>
public class AddSquadSign
{
    private static readonly Vector3 offset = new Vector3(0, 1.6f, 0);
    private const float BobHeight = 0.15f;
    private const float BobSpeed = 4f;

    private readonly GameObject gameObject;
    private readonly Transform transform;
    private float time;

    public AddSquadSign(GameObject gameObject, Sprite sprite)
    {
        this.gameObject = gameObject;
        transform = gameObject.transform;
        gameObject.GetComponent<SpriteRenderer>().sprite = sprite;
        gameObject.SetActive(false);
    }

    public void ChangeParentAndPosition(Transform parent)
    {
        transform.SetParent(parent);
        transform.localPosition = offset;
        time = 0;
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public void Update(float deltaTime)
    {
        time += deltaTime;
        transform.localPosition = offset + new Vector3(0, Mathf.Sin(time * BobSpeed) * BobHeight, 0);
    }
}

using System.Collections.Concurrent;
using UnityEngine;

/// <summary>
/// One decal to stamp into one ground texture. Everything the bake thread needs is read on the
/// main thread beforehand, so the thread touches no engine objects.
/// </summary>
public struct BakeThreadInfo
{
    public DecalTexture texture;
    public SpriteDecalInfo spriteDecalInfo;
    public bool flipX;
    public Color32 color;
    /// <summary>
    /// Texture pixel where the sprite's bottom-left corner lands; may lie outside the texture.
    /// </summary>
    public int startPixelX;
    public int startPixelY;
    /// <summary>
    /// Texture pixels per sprite pixel.
    /// </summary>
    public float scale;
    public DecalsGroupBaker.TempDecal tempDecal;
}

/// <summary>
/// A finished stamp: the texture to upload and the temporary decal that can hide once all its
/// textures are done.
/// </summary>
public struct BakeResult
{
    public DecalTexture resultTexture;
    public SpriteDecalInfo spriteDecalInfo;
    public DecalsGroupBaker.TempDecal tempDecal;
}

/// <summary>
/// Stamps queued decals into texture pixel arrays on its own thread (BakeSprites runs until
/// CompleteAdding); the main thread takes the results with TryDequeBakeResult and uploads them.
/// </summary>
public class DecalBakerThread
{
    private readonly BlockingCollection<BakeThreadInfo> itemsToBake = new BlockingCollection<BakeThreadInfo>(new ConcurrentQueue<BakeThreadInfo>());
    private readonly ConcurrentQueue<BakeResult> bakeResults = new ConcurrentQueue<BakeResult>();

    /// <summary>
    /// Results ready to be taken now.
    /// </summary>
    public int MaxResultItemsCount => bakeResults.Count;

    public void AddItemToBake(BakeThreadInfo item)
    {
        itemsToBake.Add(item);
    }

    public void CompleteAdding()
    {
        itemsToBake.CompleteAdding();
    }

    public bool TryDequeBakeResult(out BakeResult result)
    {
        return bakeResults.TryDequeue(out result);
    }

    /// <summary>
    /// The thread body. Items are baked in the order they were added; the loop ends once adding
    /// is complete and the queue is empty.
    /// </summary>
    public void BakeSprites()
    {
        // A baker whose owner is never destroyed must not keep the process alive.
        System.Threading.Thread.CurrentThread.IsBackground = true;

        foreach (var item in itemsToBake.GetConsumingEnumerable())
        {
            item.texture.Bake(item);

            BakeResult result;
            result.resultTexture = item.texture;
            result.spriteDecalInfo = item.spriteDecalInfo;
            result.tempDecal = item.tempDecal;
            bakeResults.Enqueue(result);
        }
    }
}

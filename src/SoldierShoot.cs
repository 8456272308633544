using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

/// <summary>
/// Scripted rifleman of cut-scenes and the menu. It aims, fires (raising shoot and Shooted; the
/// owner decides what the bullet hits), reloads, and with a simple AI fires again by itself. The
/// player's rifle kills it through IShootable.
/// </summary>
public class SoldierShoot : MonoBehaviour, IShootable
{
    [SerializeField] private Vector2 aimTime = new Vector2(0.3f, 0.8f);
    [SerializeField] private Vector2 reloadTime = new Vector2(4f, 6f);
    [SerializeField] private Vector2 fastReloadTime = new Vector2(1.5f, 2.5f);
    [SerializeField] private bool hasSimpleAi;

    public UnityEvent shoot = new UnityEvent();

    public event Action<SoldierShoot> Shooted;
    public event Action<SoldierShoot> Died;
    public event Action ShootedByPlayer;

    public bool HasAmmo = true;
    public bool FastReloading { get; set; }

    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private bool isAlive = true;
    private bool shooting;

    public Vector2 Position => transform.position;

    /// <summary>
    /// Turning the AI on starts firing by itself; turning it off stops after the current shot.
    /// </summary>
    public bool HasSimpleAi
    {
        get => hasSimpleAi;
        set
        {
            hasSimpleAi = value;
            if (value && isAlive && !shooting && isActiveAndEnabled)
                Shoot();
        }
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        UpdateSortingOrder();
        if (hasSimpleAi)
            Shoot();
    }

    public void UpdateSortingOrder()
    {
        spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
    }

    public void SetFlipX(bool value)
    {
        spriteRenderer.flipX = value;
    }

    public void SetIsSitting(bool value)
    {
        animator.SetBool("Sit", value);
    }

    public void SetIsAiming(bool value)
    {
        animator.SetBool("Aim", value);
    }

    public void ActivateAimAnimation()
    {
        SetIsAiming(true);
    }

    /// <summary>
    /// Aims for a moment, then fires. Does nothing without ammo or while a shot is under way.
    /// </summary>
    public void Shoot()
    {
        if (!isAlive || !HasAmmo || shooting)
            return;

        StartCoroutine(ShootRoutine(Random.Range(aimTime.x, aimTime.y)));
    }

    public void ShootImmidiatly()
    {
        if (!isAlive || !HasAmmo || shooting)
            return;

        StartCoroutine(ShootRoutine(0));
    }

    private IEnumerator ShootRoutine(float aim)
    {
        shooting = true;
        SetIsAiming(true);
        if (aim > 0)
            yield return CachedWaitTime.GetWaitTime(aim);

        animator.SetTrigger("Shoot");
        HasAmmo = false;
        shoot.Invoke();
        Shooted?.Invoke(this);

        Vector2 reload = FastReloading ? fastReloadTime : reloadTime;
        yield return CachedWaitTime.GetWaitTime(Random.Range(reload.x, reload.y));
        HasAmmo = true;
        shooting = false;

        if (hasSimpleAi)
            Shoot();
    }

    public void Kill()
    {
        if (!isAlive)
            return;

        isAlive = false;
        StopAllCoroutines();
        shooting = false;
        animator.SetBool("Dead", true);
        UpdateSortingOrder();
        Died?.Invoke(this);
    }

    void IShootable.Shooted(Vector3 globalShootPosition)
    {
        if (!isAlive)
            return;

        ShootedByPlayer?.Invoke();
        Kill();
    }
}

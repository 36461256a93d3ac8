/*
 * A board block component that tracks selection, freeze and board state, recolors its tk2d sliced
 * sprite from GameConstructor colors on each selection change, and animates freezing, unfreezing
 * and removal with DOTween. Awake caches the sprite, so it must run before SetSelected or
 * UpdateCanSelectedStatus.
 */
using DG.Tweening;
using UnityEngine;
using DG.Tweening.Plugins.Core.PathCore;
using CyneVik.GameConstructor;

public class Block: MonoBehaviour
{
    
    public TypeBlock typeBlock;
    public SpriteRenderer face;
    [HideInInspector]
    public BlockPoint blockPoint = null;
    public SpriteRenderer freezePart;
    public bool IsSelected { get; private set; } = false;
    private tk2dSlicedSprite sprite;
    public bool CanSelected { get; set; }
    public bool CanShuffled { get; set; }
    public bool OnBoard { get; set; }
    public bool isFreeze = false;
    public bool IsFreeze
    {
        get { return isFreeze; }
        set { isFreeze = value;}
    }
    public void UnfreezeBlock(bool needEffects = false)
    {
        if (needEffects)
        {
            // With effects, IsFreeze clears when the 2-second fade starts, and the overlay is
            // hidden only after it reaches zero alpha.
            freezePart.DOFade(0.0f, 2.0f).OnStart(()=>{IsFreeze = false;}).OnComplete(()=> { freezePart.gameObject.SetActive(false); });
        }
        else
        {
            IsFreeze = false;
            freezePart.gameObject.SetActive(false);
        }
        SetSelected(false);
    }
    public void FreezeBlock(bool needEffects = false)
    {
        if(needEffects)
        {
            // The overlay is activated and IsFreeze set when the fade begins, so the flag is true
            // during the fade-in.
            freezePart.DOFade(1.0f, 2.0f).OnStart(()=> { IsFreeze = true; freezePart.gameObject.SetActive(true); });
        }
        else
        {
            IsFreeze = true;
            // Resetting to opaque white makes an overlay left faded out by an earlier unfreeze
            // visible again.
            freezePart.color = Color.white;
            freezePart.gameObject.SetActive(true);
        }
        SetSelected(false);
    }

    void Awake()
    {
        sprite = GetComponent<tk2dSlicedSprite>();
    }

    public void SetType(TypeBlock newBlockType)
    {
        this.typeBlock = newBlockType;
        // The enum value indexes the sprite array, so that array's order must match TypeBlock.
        face.sprite = GameplayManager.Instance.spritesSimpleBlock[(int)newBlockType];
    }

    public bool IsSpecialBlock()
    {
        return typeBlock == TypeBlock.Wall || typeBlock == TypeBlock.DiffuseKit || typeBlock == TypeBlock.Bomb || typeBlock == TypeBlock.Tourch;
    }

    public void DestroyBlock()
    {
        SetSelected(false);
        OnBoard = false;
        // The block shrinks to zero scale over one second, but its GameObject is not destroyed
        // here.
        transform.DOScale(Vector3.zero, 1f);
    }

    public void SetSelected(bool selected)
    {
        IsSelected = selected;
        UpdateMaterialBlock();
    }

    private void UpdateMaterialBlock()
    {
        sprite.color = IsSelected ? GameConstructor.Instance.colorMaterialSelectedBlock : GameConstructor.Instance.colorMaterialBlock;
    }

    public void UpdateCanSelectedStatus()
    {
        // Only walls become unselectable; every other type is selectable.
        CanSelected = !(typeBlock == TypeBlock.Wall);
        UpdateMaterialBlock();
    }

    public void PlayActionSoundBlock()
    {
        switch (typeBlock)
        {
            case TypeBlock.Tourch:
                SoundManager.Instance.PlayTourchFireSound();
                break;
            case TypeBlock.DiffuseKit:
                SoundManager.Instance.PlayDiffuseKitUseSound();
                break;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Localization = Alsanor.HiddenGame.Model.Localization.Localization;

/// <summary>
/// Helpers on game objects, components and assets.
/// </summary>
public static class UnityObjectExtensions
{
	/// <summary>
	/// A new empty child of the parent, at the parent's origin.
	/// </summary>
	public static GameObject CreateEmptyChildGameObject(this Component parent)
	{
		var child = new GameObject(parent.name + "_child");
		child.layer = parent.gameObject.layer;
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	/// <summary>
	/// A new empty child of the given parent, made on behalf of the owner.
	/// </summary>
	public static GameObject CreateEmptyChildGameObject(this Component owner, Transform parent)
	{
		return parent.CreateEmptyChildGameObject();
	}

	/// <summary>
	/// A new child of the parent, named after T and carrying a T.
	/// </summary>
	public static T CreateChildGameObjectWithComponent<T>(this Component parent) where T : Component
	{
		var child = new GameObject(typeof(T).Name);
		child.layer = parent.gameObject.layer;
		child.transform.SetParent(parent.transform, false);
		return child.AddComponent<T>();
	}

	public static RectTransform GetRectTransform(this Component component)
	{
		return component.transform as RectTransform ?? component.GetComponent<RectTransform>();
	}

	/// <summary>
	/// Destroys the sprite and the texture it was cut from.
	/// </summary>
	public static void DestroyAsset(this Sprite sprite)
	{
		if (sprite == null)
		{
			return;
		}
		if (sprite.texture != null)
		{
			UnityEngine.Object.Destroy(sprite.texture);
		}
		UnityEngine.Object.Destroy(sprite);
	}
}

public static class UiExtensions
{
	/// <summary>
	/// Sizes the image to its sprite's pixel size, whatever the sprite's pixels per unit.
	/// </summary>
	public static void SetRealNativeSize(this Image image)
	{
		if (image.sprite == null)
		{
			return;
		}
		image.rectTransform.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
	}

	public static Text GetLabel(this Button button)
	{
		return button.GetComponentInChildren<Text>(true);
	}

	public static void SetText(this Button button, string text)
	{
		var label = button.GetLabel();
		if (label != null)
		{
			label.text = text;
		}
	}

	public static void Localize(this Text label, string key)
	{
		label.text = Localization.GetText(key);
	}

	/// <summary>
	/// Puts one image per layer below the container, at the layer's place and size and in the
	/// layers' depth order. removeOldImages first destroys the container's children;
	/// overwriteParent sizes the container to the area the layers cover.
	/// </summary>
	public static void CreateImagesBelow(this RectTransform container, IEnumerable<LayerSprite> layerSprites, bool removeOldImages, bool overwriteParent = false)
	{
		if (removeOldImages)
		{
			foreach (Transform child in container.Cast<Transform>().ToList())
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}

		var layers = layerSprites.Where(ls => ls != null && ls.Layer != null).OrderBy(ls => ls.Layer.Depth).ToList();
		foreach (var layerSprite in layers)
		{
			var layer = layerSprite.Layer;
			var imageObject = new GameObject(layer.Id ?? "layer", typeof(RectTransform));
			imageObject.transform.SetParent(container, false);
			var image = imageObject.AddComponent<Image>();
			image.sprite = layerSprite.Sprite;
			image.rectTransform.sizeDelta = new Vector2(layer.Width, layer.Height);
			// The layout's origins count from the scene's lower left corner, which is the container's.
			image.rectTransform.anchorMin = image.rectTransform.anchorMax = Vector2.zero;
			image.rectTransform.anchoredPosition = layer.Origin;
		}

		if (overwriteParent)
		{
			container.sizeDelta = layers.GetSize();
		}
	}

	/// <summary>
	/// The screen point in the canvas's units, from its lower left corner.
	/// </summary>
	public static Vector2 ScreenToCanvasPoint(this Canvas canvas, Vector3 screenPoint)
	{
		return new Vector2(screenPoint.x, screenPoint.y) / canvas.scaleFactor;
	}
}

public static class VectorExtensions
{
	public static Vector2 ReplaceX(this Vector2 vector, float x)
	{
		return new Vector2(x, vector.y);
	}

	public static Vector3 ReplaceX(this Vector3 vector, float x)
	{
		return new Vector3(x, vector.y, vector.z);
	}
}

public static class AnimationExtensions
{
	/// <summary>
	/// Plays the clip (the default clip when none is given) forwards or backwards and ends with
	/// it; when skip turns true the clip jumps to its end pose and the routine ends at once.
	/// </summary>
	public static IEnumerator PlayAnimationRoutine(this Animation animation, AnimationClip clip = null, bool forward = true, Func<bool> skip = null)
	{
		if (clip == null)
		{
			clip = animation.clip;
		}
		if (clip == null)
		{
			yield break;
		}

		string name = clip.name;
		if (animation.GetClip(name) == null)
		{
			animation.AddClip(clip, name);
		}
		AnimationState state = animation[name];
		state.speed = forward ? 1f : -1f;
		state.normalizedTime = forward ? 0f : 1f;
		animation.Play(name);

		while (animation.IsPlaying(name))
		{
			if (skip != null && skip())
			{
				state.normalizedTime = forward ? 1f : 0f;
				animation.Sample();
				animation.Stop(name);
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Plays the default clip forwards, or backwards to its start.
	/// </summary>
	public static IEnumerator PlayAnimationRoutine(this Animation animation, bool forward)
	{
		return animation.PlayAnimationRoutine(null, forward);
	}

	/// <summary>
	/// Plays the default clip backwards from its end.
	/// </summary>
	public static void PlayBackwards(this Animation animation)
	{
		string name = animation.clip.name;
		AnimationState state = animation[name];
		state.speed = -1f;
		state.normalizedTime = 1f;
		animation.Play(name);
	}
}

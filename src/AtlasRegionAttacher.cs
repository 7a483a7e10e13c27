/*
 * Changes attachments on a Spine skeleton drawn by a SkeletonRenderer on the same GameObject,
 * using a serialized list of slot, region and attachment names. Apply runs on the renderer's
 * OnRebuild event and gives each listed slot an attachment built from a named atlas region.
 * UpdateApply and SetAttachment instead clone a skin, add attachments looked up by name and set
 * the clone on the skeleton.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;
using Spine;
using Atlas = Spine.Atlas;
using Material = UnityEngine.Material;

public class AtlasRegionAttacher : MonoBehaviour {

	[SerializeField] protected AtlasAsset atlasAsset;
	Atlas atlas;

	/// <summary>
	/// One entry per slot to change: Apply reads region, UpdateApply reads attachment, and
	/// SetAttachment uses only slot.
	/// </summary>
	[Serializable] public class SlotRegionPair {
		[SpineSlot] public string slot;
		[SpineAtlasRegion] public string region;
		[SpineAttachment(true)] public string attachment;
	}

	public SkeletonRenderer skeletonRenderer;
	public Skeleton skeleton;
	[SerializeField]
	protected bool inheritProperties = true;
	[SerializeField]
	protected List<SlotRegionPair> attachments = new List<SlotRegionPair>();
 
	void Awake () {
		skeletonRenderer = GetComponent<SkeletonRenderer>();
		skeleton = skeletonRenderer.skeleton;
		skeletonRenderer.OnRebuild += Apply;
		if (skeletonRenderer.valid){
			Apply(skeletonRenderer);
		}
	}

	void Start()
	{
		skeletonRenderer = GetComponent<SkeletonRenderer>();
		skeleton = skeletonRenderer.skeleton;
		skeletonRenderer.OnRebuild += Apply;
		if (skeletonRenderer.valid){
			Apply(skeletonRenderer);
		}
		UpdateApply();
	}

	[ContextMenu("Apply")]
	public void UpdateApply()
	{
		// Attachments go into this clone, which reaches the skeleton only through SetSkin after
		// the loop.
		var clonedSkin = SkinUtilities.GetClonedSkin(skeleton, "customSkin", true, true, true);
		
		foreach (SlotRegionPair attachmentPair in attachments)
		{
			int slotIndex = skeleton.FindSlotIndex(attachmentPair.slot);
			print("index " + slotIndex);
			print("slot name " + attachmentPair.slot);
			print("slot name a" + skeleton.Slots.Items[slotIndex]);
			print("attachment name " + attachmentPair.attachment);
			
			clonedSkin.AddAttachment(slotIndex, attachmentPair.slot, skeleton.GetAttachment(attachmentPair.slot, attachmentPair.attachment));
			
		}
		
		skeleton.SetSkin(clonedSkin);
		skeleton.SetSlotsToSetupPose();
		skeleton.Update(0f);
	}

	public void SetAttachment(string attachmentName)
	{
		skeletonRenderer = GetComponent<SkeletonRenderer>();
		skeleton = skeletonRenderer.skeleton;
		// The wardrobe's skin is set before cloning, so the clone starts from it.
		skeleton.SetSkin(WardrobeManager.Instance.wardrobes[WardrobeManager.Instance.selectedWardrobeId].skinName);
		
		var clonedSkin = SkinUtilities.GetClonedSkin(skeleton, "customSkin", true, false, true);
		
		foreach (SlotRegionPair attachmentPair in attachments)
		{
			int slotIndex = skeleton.FindSlotIndex(attachmentPair.slot);

			print(string.Empty+SkinUtilities.RemoveAttachment(clonedSkin, slotIndex, attachmentPair.slot));
			// Every listed slot gets the same attachmentName, with its old entry removed first.
			clonedSkin.AddAttachment(slotIndex, attachmentPair.slot, skeleton.GetAttachment(attachmentPair.slot, attachmentName));
			skeleton.SetSlotAttachmentToSetupPose(slotIndex);
		}
		
		skeleton.SetSkin(clonedSkin);

		skeleton.SetSlotsToSetupPose();
		skeleton.Update(0f);
	}
	
	
	void Apply (SkeletonRenderer skeletonRenderer) {
		// A disabled component leaves the skeleton unchanged, even though it stays subscribed.
		if (!enabled)
			return;
		atlas = atlasAsset.GetAtlas();
		if (atlas == null)
			return;

		float scale = skeletonRenderer.skeletonDataAsset.scale;
		// Resetting first makes originalAttachment the setup-pose attachment.
		skeletonRenderer.Skeleton.SetSlotsToSetupPose();
		foreach (SlotRegionPair pair in attachments) {
			Slot slot = skeletonRenderer.Skeleton.FindSlot(pair.slot);
			Attachment originalAttachment = slot.Attachment;
			AtlasRegion region = atlas.FindRegion(pair.region);

			// A missing region empties the slot instead of keeping its attachment.
			if (region == null) {
				slot.Attachment = null;
				continue;
			}

			// With inheritProperties, the original's properties carry over to the new region;
			// otherwise a plain region attachment is made at the data asset's scale.
			if (inheritProperties && originalAttachment != null)
				slot.Attachment = originalAttachment.GetRemappedClone(region, true, true, scale);
			else
				slot.Attachment = region.ToRegionAttachment(region.name, scale);
		}
	}
}

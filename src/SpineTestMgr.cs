/*
 * Recolors slots on two Spine skeletons and swaps the main texture on their mesh renderers, driven
 * by public button handlers. Start calls InitTest, which tints the listed slots gray and creates
 * the two MaterialPropertyBlocks with the first texture of each array. BtnCostume reuses those
 * blocks, so calling it before Start would dereference null fields. Each hair, eye and costume
 * handler keeps its own index, advances it by one, wraps to zero at the end of its array, and
 * applies that entry to matching slots or renderers on both skeletons.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class SpineTestMgr : MonoBehaviour
{
    [SerializeField]
    private SkeletonAnimation skanimTest1;

    [SerializeField]
    private MeshRenderer rendTest1;

    [SerializeField]
    private SkeletonAnimation skanimTest2;

    [SerializeField]
    private MeshRenderer rendTest2;

    [SerializeField]
    private Color[] clrHairs1;

    [SerializeField]
    private Color[] clrHairs2;

    [SerializeField]
    private Color[] clrEyes;

    /// <summary>
    /// Entry 0 is applied in InitTest, so this array and tx2dChanges2 each need at least one
    /// texture or startup throws IndexOutOfRangeException.
    /// </summary>
    [SerializeField]
    private Texture2D[] tx2dChanges1;

    [SerializeField]
    private Texture2D[] tx2dChanges2;

    /// <summary>
    /// Created in InitTest and kept so BtnCostume can change only _MainTex and apply the same block
    /// again.
    /// </summary>
    MaterialPropertyBlock mpbChange1;
    MaterialPropertyBlock mpbChange2;

    void InitTest()
    {
        // The two skeletons use different slot names for similar parts, for example "eye" here and
        // "eye1" on skanimTest2, so each list names its own skeleton's slots.
        skanimTest1.skeleton.FindSlot("arm_R").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("acce1").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("acce2").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("mouse").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("eye_l").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("eye_h").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("head").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("body").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("finger").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("arm_L").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("leg_R").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("leg_L").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("back_acce").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("acce3").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("shadow").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("hair_h").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("hair_0").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("eyebrow").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("hair_d").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("hair_c").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("hair_b").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("hair_a").SetColor(Color.gray);
        skanimTest1.skeleton.FindSlot("eye").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("arm_L").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("eye1_h").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("eye1").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("eye1_wt").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("hair_gra").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("hair_nn").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("eyebrow3").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("mouse1").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("head").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("body").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("finger").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("weapon").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("arm_R").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("leg_R").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("leg_L").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("hair_back_R").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("hair_back_L").SetColor(Color.gray);
        skanimTest2.skeleton.FindSlot("shadow").SetColor(Color.gray);

        // A property block overrides _MainTex for this renderer alone, leaving the shared
        // material's texture as it is.
        this.mpbChange1 = new MaterialPropertyBlock();
        this.mpbChange1.SetTexture("_MainTex", tx2dChanges1[0]);
        rendTest1.SetPropertyBlock(this.mpbChange1);

        this.mpbChange2 = new MaterialPropertyBlock();
        this.mpbChange2.SetTexture("_MainTex", tx2dChanges2[0]);
        rendTest2.SetPropertyBlock(this.mpbChange2);
    }

    int ihair1 = 0;
    public void BtnHair1()
    {
        // The index is advanced before use, so the first press shows entry 1, not 0: with 3 colors
        // the presses give 1, 2, 0, 1. Until then the slots stay gray. An empty array resets to 0
        // and then throws on the lookup.
        this.ihair1++;
        if (this.ihair1 >= clrHairs1.Length) this.ihair1 = 0;
        skanimTest1.skeleton.FindSlot("hair_0").SetColor(clrHairs1[this.ihair1]);
        skanimTest1.skeleton.FindSlot("eyebrow").SetColor(clrHairs1[this.ihair1]);
        skanimTest1.skeleton.FindSlot("hair_d").SetColor(clrHairs1[this.ihair1]);
        skanimTest1.skeleton.FindSlot("hair_c").SetColor(clrHairs1[this.ihair1]);
        skanimTest1.skeleton.FindSlot("hair_b").SetColor(clrHairs1[this.ihair1]);
        skanimTest1.skeleton.FindSlot("hair_a").SetColor(clrHairs1[this.ihair1]);
        // The same color is applied to skanimTest2's hair and eyebrow slots, which use different
        // names.
        skanimTest2.skeleton.FindSlot("hair_back_R").SetColor(clrHairs1[this.ihair1]);
        skanimTest2.skeleton.FindSlot("hair_back_L").SetColor(clrHairs1[this.ihair1]);
        skanimTest2.skeleton.FindSlot("hair_nn").SetColor(clrHairs1[this.ihair1]);
        skanimTest2.skeleton.FindSlot("eyebrow3").SetColor(clrHairs1[this.ihair1]);
    }

    int ihair2 = 0;
    public void BtnHair2()
    {
        this.ihair2++;
        if (this.ihair2 >= clrHairs2.Length) this.ihair2 = 0;
        // Only hair_h and hair_gra take this second palette; the other hair slots follow BtnHair1.
        skanimTest1.skeleton.FindSlot("hair_h").SetColor(clrHairs2[this.ihair2]);
        skanimTest2.skeleton.FindSlot("hair_gra").SetColor(clrHairs2[this.ihair2]);
    }

    int ieye = 0;
    public void BtnEye()
    {
        this.ieye++;
        if (this.ieye >= clrEyes.Length) this.ieye = 0;
        // Only the main eye slot on each skeleton changes; eye_h, eye_l, eye1_h and eye1_wt keep
        // the gray from InitTest.
        skanimTest1.skeleton.FindSlot("eye").SetColor(clrEyes[this.ieye]);
        skanimTest2.skeleton.FindSlot("eye1").SetColor(clrEyes[this.ieye]);
    }

    
    int icostume1 = 0;
    int icostume2 = 0;
    public void BtnCostume()
    {
        // The two counters advance together but wrap on their own array lengths, so with 3 and 2
        // textures the pairs run (1,1), (2,0), (0,1), (1,0).
        this.icostume1++;
        if (this.icostume1 >= tx2dChanges1.Length) this.icostume1 = 0;
        // The edited block is passed to SetPropertyBlock again so the renderer picks up the new
        // texture.
        this.mpbChange1.SetTexture("_MainTex", tx2dChanges1[this.icostume1]);
        rendTest1.SetPropertyBlock(this.mpbChange1);

        this.icostume2++;
        if (this.icostume2 >= tx2dChanges2.Length) this.icostume2 = 0;
        this.mpbChange2.SetTexture("_MainTex", tx2dChanges2[this.icostume2]);
        rendTest2.SetPropertyBlock(this.mpbChange2);
    }

    public void BtnRelease()
    {
    }

    void Start()
    {
        // Runs once when the component starts, before any button handler can use the property
        // blocks.
        this.InitTest();
    }
}

/*
 * Holds the player's outfit, weapon look and dye state. The three palette rows and their open-slot
 * counts live in a jagged array and an int array. For serialization they are copied into flat
 * per-part fields, and they are rebuilt afterwards; index 0 is hair, 1 is top and 2 is eye
 * throughout.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    // 유저가 가지고 있는 게임 외형 데이터 Costume
    [Serializable]
    public class cPlayCostume : ISerializationCallbackReceiver
    {
        public int outfitId;
        public int weaponId;

        //염색
        public int hairColor;
        public int topColor;
        public int eyeColor;
        
        public int[][] paletteSlots;
        public int[] paletteOpens;
        
        // 직렬화를 위한 추가 변수
        [SerializeField] protected int[] hairPalette;
        [SerializeField] protected int hairSlot;
        [SerializeField] protected int[] topPalette;
        [SerializeField] protected int topSlot;
        [SerializeField] protected int[] eyePalette;
        [SerializeField] protected int eyeSlot;

        /// <summary>
        /// A new costume starts with outfit and weapon 1 and with hair, top and eye colors 1, 2 and
        /// 3. Each palette row has six slots with its own color in the first one, and three slots
        /// are open per row.
        /// </summary>
        public cPlayCostume()
        {
            // 초기 코스튬
            outfitId = 1;
            weaponId = 1;
            
            // 초기 팔레트
            hairColor = 1;
            topColor = 2;
            eyeColor = 3;

            paletteSlots = new[]
            {
                new[] {1,0,0,0,0,0},
                new[] {2,0,0,0,0,0},
                new[] {3,0,0,0,0,0},
            };

            paletteOpens = new[]
            {
                3,3,3
            };
        }

        /// <summary>
        /// Shares the row arrays rather than copying them, and expects paletteSlots and
        /// paletteOpens to hold at least three entries.
        /// </summary>
        public void OnBeforeSerialize()
        {
            hairPalette = paletteSlots[0];
            topPalette = paletteSlots[1];
            eyePalette = paletteSlots[2];

            hairSlot = paletteOpens[0];
            topSlot = paletteOpens[1];
            eyeSlot = paletteOpens[2];
        }

        public void OnAfterDeserialize()
        {
            // Rebuilds only when hair palette data was read; otherwise the arrays already in place
            // stay as they are.
            if (hairPalette != null)
            {
                paletteSlots = new int[3][];
                paletteSlots[0] = hairPalette;
                paletteSlots[1] = topPalette;
                paletteSlots[2] = eyePalette;        
                hairPalette = null;
                topPalette = null;
                eyePalette = null;
                paletteOpens = new int[3];
                paletteOpens[0] = hairSlot;
                paletteOpens[1] = topSlot;
                paletteOpens[2] = eyeSlot;
            }
        }
    }
}

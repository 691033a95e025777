/*
 * Builds a per-stage cache of meshes, texture property blocks and colours from ThemesContainer,
 * cycles through the stages in their list order, and spawns pooled ground, decoration and stick
 * objects dressed for a given stage. Awake builds the cache and registers the pool with
 * ThemesLocator. OnNewSkinSelected or OnRestart then sets the start index and calls ChangeStage,
 * which makes the stage at stageIndex current, keeps the old one as previous and advances the
 * index. The Get methods read currentStageData or previousStageData, so they need at least one
 * ChangeStage call first.
 */
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Level;
using Assets.Scripts.Tools;

using UnityEngine;

namespace Assets.Scripts.Themes
{
    public class ThemesPool : Singleton<ThemesPool>
    {
        [SerializeField] private ThemesContainer themesContainer;
        [SerializeField] private GameObject groundPrefab;
        [SerializeField] private GameObject groundRetroWavePrefab;
        [SerializeField] private GameObject groundWithShadowPrefab;
        [SerializeField] private GameObject selfElumStickPrefab;

        private Dictionary<StageType, StageDataWithMesh> stagesCache;
        private StageType[] stagesOrder;
        /// <summary>
        /// Set only by ChangeStage; stays null until the first call.
        /// </summary>
        private StageDataWithMesh currentStageData;
        /// <summary>
        /// Keeps the stage that was current before the last ChangeStage, so ground and stuff can
        /// still be spawned with the former stage's look after a switch.
        /// </summary>
        private StageDataWithMesh previousStageData;
        private StageType currentTheme = StageType.Canyon;
        
        /// <summary>
        /// Index in stagesOrder of the stage that the next ChangeStage will make current, which is
        /// one past the current stage, wrapping to 0.
        /// </summary>
        private int stageIndex;
        private int stagesCount;
        
        /// <summary>
        /// Set by OnNewSkinSelected and restored by OnRestart, so a restart begins the cycle from
        /// the selected skin's stage.
        /// </summary>
        private int defaultStartIndex;

        /// <summary>
        /// Scratch vector reused for each stick, which is why GetSelfElumStick resets it first.
        /// </summary>
        private Vector3 selfElumStickRotation = Vector3.zero;
        private readonly Vector3 vectorZero = Vector3.zero;

        private void Awake()
        {
            InitThemesCache();
            // currentStageData has not been assigned yet, so both fields stay null until
            // ChangeStage runs.
            previousStageData = currentStageData;
            ThemesLocator.Provide(this);
        }

        public void OnRestart()
        {
            stageIndex = defaultStartIndex;
            ChangeStage(true);
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate mesh id or duplicate stageType. A meshId with no
        /// matching mesh set throws KeyNotFoundException. A stage with no top-stuff entry makes
        /// FirstOrDefault return null, so reading .mesh throws.
        /// </summary>
        private void InitThemesCache()
        {   
            stagesCount = themesContainer.stages.Count;
            stagesCache = new Dictionary<StageType, StageDataWithMesh>(stagesCount);

            var meshDictionary = new Dictionary<int, StageMeshData>(themesContainer.meshes.Count);
            for (int i = 0; i < themesContainer.meshes.Count; i++)
            {
                meshDictionary.Add(themesContainer.meshes[i].id, themesContainer.meshes[i]);
            }

            // The _MainTex id is looked up once and reused for every stage's property block.
            int mainTex = Shader.PropertyToID("_MainTex");
            stagesOrder = new StageType[stagesCount];
            for (int i = 0; i < stagesCount; i++)
            {
                var stageData = themesContainer.stages[i];
                // Stage order follows the order of the container's stages list.
                stagesOrder[i] =  stageData.stageType;
                // Each stage gets its own block, so renderers can share one material and still
                // show the stage texture without creating material instances.
                MaterialPropertyBlock textureProperty = new MaterialPropertyBlock();
                textureProperty.SetTexture(mainTex, stageData.texture);
                stagesCache.Add(stageData.stageType, new StageDataWithMesh
                {
                    stageType = stageData.stageType,
                    mesh = meshDictionary[stageData.meshId],
                    topStuff = themesContainer.topStuff.FirstOrDefault(t => t.stageType == stageData.stageType).mesh.ToArray(),
                    textureProperty = textureProperty,
                    backgroundTexture = stageData.backgroundTexture,
                    pitParticlesColor = stageData.pitParticlesColor,
                    backgroundColor = stageData.backgroundColor,
                    dustLightParticlesColor = stageData.dustLightParticlesColor,
                    dustParticlesColor = stageData.dustParticlesColor
                });
            }
        }

        /// <summary>
        /// If startStage is not in stagesOrder, neither index changes and ChangeStage continues
        /// from the current stageIndex.
        /// </summary>
        public void OnNewSkinSelected(StageType startStage)
        {
            for (int i = 0; i < stagesCount; i++)
            {
                if (stagesOrder[i] == startStage)
                {
                    stageIndex = i;
                    defaultStartIndex = i;
                    break;
                }
            }
            ChangeStage(true);
        }

        /// <summary>
        /// Example with stages [A, B, C] and stageIndex 2: C becomes current, the old current
        /// becomes previous, and the index goes to 3 and wraps to 0, so the next call gives A.
        /// </summary>
        public void ChangeStage(bool changeBackground = false)
        {
            previousStageData = currentStageData;
            currentTheme = stagesOrder[stageIndex];
            currentStageData = stagesCache[currentTheme];
            // changeBackground is passed through so listeners can tell a forced change (skin
            // select or restart) from a normal progression.
            EventsManager.BackgrounColorChange(currentStageData.backgroundColor, changeBackground);

            stageIndex++;
            if (stageIndex >= stagesCount)
            {
                stageIndex = 0;
            }
        }

        public bool IsCurrentTheme(StageType stageType)
        {
            return currentTheme == stageType;
        }

        public GameObject GetGround(GroundType groundType)
        {
            return GetGround(groundType, currentStageData, false);
        }

        public GameObject GetGroundWithShadow(GroundType groundType)
        {
            return GetGround(groundType, currentStageData, true);
        }


        public GameObject GetGround(GroundType groundType, StageDataWithMesh stageData)
        {
            return GetGround(groundType, stageData, false);
        }

        public GameObject GetGroundWithShadow(GroundType groundType, StageDataWithMesh stageData)
        {
            return GetGround(groundType, stageData, true);
        }
        
        public GameObject GetPreviousStageGround(GroundType groundType)
        {
            return GetGround(groundType, previousStageData, false);
        }
        
        /// <summary>
        /// The shadow flag only chooses which prefab is spawned; both get the same texture block
        /// and ground mesh.
        /// </summary>
        private GameObject GetGround(GroundType groundType, StageDataWithMesh stageData, bool withShadow)
        {
            GameObject spawnedObject = withShadow ? groundWithShadowPrefab.Spawn() : groundPrefab.Spawn();
            MeshFilter meshFilter = spawnedObject.GetComponent<MeshFilter>();
            MeshRenderer renderer = spawnedObject.GetComponent<MeshRenderer>();
            renderer.SetPropertyBlock(stageData.textureProperty);
            // For Cube6 this call also updates the shared difficulty flag in StageMeshData.
            meshFilter.mesh = stageData.mesh.GetGroundMesh(groundType);
            return spawnedObject;
        }
        
        public GameObject GetStuff()
        {
            return GetStuff(currentStageData);
        }
        
        public GameObject GetPreviousStageStuff()
        {
            return GetStuff(previousStageData);
        }
        
        /// <summary>
        /// Decorations always use the plain ground prefab, never the shadow version, and get a
        /// random mesh from the stage's top-stuff set.
        /// </summary>
        public GameObject GetStuff(StageDataWithMesh stageData)
        {
            GameObject spawnedObject = groundPrefab.Spawn();
            MeshFilter meshFilter = spawnedObject.GetComponent<MeshFilter>();
            meshFilter.mesh =  stageData.GetRandomStuff();

            MeshRenderer renderer = spawnedObject.GetComponent<MeshRenderer>();
            renderer.SetPropertyBlock(stageData.textureProperty);
            return spawnedObject;
        }

        public GameObject GetSelfElumStick(CellSide cellSide, CellEdge cellEdge)
        {
            return GetSelfElumStick(cellSide, cellEdge, currentStageData);
        }

        private GameObject GetSelfElumStick(CellSide cellSide, CellEdge cellEdge, StageDataWithMesh stageData)
        {
            // The cellSide value sets the base X or Y rotation and the cellEdge value sets the Z
            // roll. Example: Top with Down gives (90, 0, 180). Values not handled in a switch
            // leave that axis at 0.
            selfElumStickRotation = vectorZero;
            switch (cellSide)
            {
                case CellSide.Left:
                    break;
                case CellSide.Top:
                    selfElumStickRotation.x = 90;
                    break;
                case CellSide.Right:
                    selfElumStickRotation.y = 270;
                    break;
            }
            
            switch (cellEdge)
            {
                case CellEdge.Up:
                    break;
                case CellEdge.Down:
                    selfElumStickRotation.z = 180;
                    break;
                case CellEdge.Left:
                    selfElumStickRotation.z = 90;
                    break;
                case CellEdge.Right:
                    selfElumStickRotation.z = 270;
                    break;
            }
            
            GameObject spawnedObject = selfElumStickPrefab.Spawn();
            // Applied as localRotation, so the result is relative to whatever parent the spawned
            // object has.
            spawnedObject.transform.localRotation = Quaternion.Euler(selfElumStickRotation);

            return spawnedObject;
        }

        public StageDataWithMesh GetCurrentStageData()
        {
            return currentStageData;
        }

        public StageDataWithMesh GetPreviousStageData()
        {
            return previousStageData;
        }

        /// <summary>
        /// Unlike the other getters, this builds the cache on demand if it is called before Awake.
        /// An unknown stageType throws KeyNotFoundException.
        /// </summary>
        public StageDataWithMesh GetStageData(StageType stageType)
        {
            if (stagesCache == null)
            {
                InitThemesCache();
            }
            return stagesCache[stageType];
        } 
    }
}

/*
 * Serializable records that describe each stage theme: per-stage textures and colours, mesh sets
 * keyed by id, and decoration ("top stuff") meshes, all gathered into the ThemesContainer asset.
 * StageDataWithMesh is the runtime object that joins these records into one entry per stage.
 * StageMeshData turns a ground type or mesh name into a concrete mesh, picking at random from
 * arrays. For Cube6 it avoids two "difficult" meshes in a row by way of a static flag that all
 * instances share.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Scripts.Themes
{
    [System.Serializable]
    public class StageData
    {
        public StageType stageType;
        /// <summary>
        /// Matched against StageMeshData.id when the stage cache is built, so a stage can reuse a
        /// mesh set that another stage also uses.
        /// </summary>
        public int meshId;

        public Texture texture;
        public Texture backgroundTexture;

        public Color backgroundColor;
        public Color pitParticlesColor;
        public Color dustLightParticlesColor;
        public Color dustParticlesColor;
    }

    [System.Serializable]
    public class TopStuffData
    {
        public string name;
        public StageType stageType;
        /// <summary>
        /// A stage's entry is found by stageType and converted to an array so random picks can
        /// index it.
        /// </summary>
        public List<Mesh> mesh;
    }

    /// <summary>
    /// Runtime-only join of StageData, its StageMeshData and its decoration meshes; it is not
    /// serialized, and the property block already carries the stage texture.
    /// </summary>
    public class StageDataWithMesh
    {
        public StageType stageType;
        public StageMeshData mesh;
        public Mesh[] topStuff;
        public MaterialPropertyBlock textureProperty;

        public Texture backgroundTexture;

        public Color backgroundColor;
        public Color pitParticlesColor;
        public Color dustLightParticlesColor;
        public Color dustParticlesColor;

        /// <summary>
        /// The integer Random.Range excludes its maximum, so the index runs from 0 to Length-1; an
        /// empty array throws IndexOutOfRangeException.
        /// </summary>
        public Mesh GetRandomStuff()
        {
            return topStuff[Random.Range(0, topStuff.Length)];
        }
    }
    
    [System.Serializable]
    public class StageMeshData
    {
        public string themeStageName;
        public int id;
        
        [Space(2)] 
        public Mesh[] cubes2;
        public Mesh[] cubes3;
        public Mesh[] cubes6;

        public Mesh cube5;
        public Mesh cube8;

        [System.NonSerialized]
        private static bool prevMeshWasDifficult;

        [System.NonSerialized]
        private const char NotDifficultMesh = '1';
        
        public Mesh GetGroundMesh(GroundType groundType)
        {
            switch (groundType)
            {
                case GroundType.Cube2:
                    return GetRandomMesh(cubes2);
                case GroundType.Cube3:
                    return GetRandomMesh(cubes3);
                case GroundType.Cube6:
                    return GetSpecificRandomMesh(cubes6);
                // Cube5 and Cube8 have a single mesh each, so there is no random choice for them.
                case GroundType.Cube5:
                    return cube5;
                case GroundType.Cube8:
                    return cube8;
                default:
                    // Unknown ground types log an error but still return a Cube2 mesh, so the
                    // caller never gets null from this path.
                    Debug.LogError("missing groundType " + groundType);
                    return GetRandomMesh(cubes2);
            }
        }

        public Mesh GetGroundMesh(string meshName)
        {
            // Only the first five characters are compared, so a name such as "Cube6_b" maps to
            // Cube6; a name shorter than five characters throws ArgumentOutOfRangeException.
            meshName = meshName.Substring(0, 5);
            switch (meshName)
            {
                case "Cube2":
                    return GetGroundMesh(GroundType.Cube2);
                case "Cube3":
                    return GetGroundMesh(GroundType.Cube3);
                case "Cube6":
                    return GetGroundMesh(GroundType.Cube6);
                case "Cube5":
                    return GetGroundMesh(GroundType.Cube5);
                case "Cube8":
                    return GetGroundMesh(GroundType.Cube8);
                default:
                    Debug.LogError("missing mesh " + meshName);
                    return GetRandomMesh(cubes2);
            }
        }

        private static Mesh GetRandomMesh(Mesh[] meshes)
        {
            return meshes[Random.Range(0, meshes.Length)];
        }

        /// <summary>
        /// Right after a difficult pick, the next call skips randomness, returns meshes[0] and
        /// clears the flag, and the call after that is random again. Example: a random pick of
        /// "Cube6_3" ends in '3', so the flag is set; the next call returns meshes[0]. Returning
        /// meshes[0] never sets the flag, whatever its name.
        /// </summary>
        private static Mesh GetSpecificRandomMesh(Mesh[] meshes)
        {
            if (prevMeshWasDifficult)
            {
                prevMeshWasDifficult = false;
                return meshes[0];
            }
            
            Mesh mesh = meshes[Random.Range(0, meshes.Length)];
            
            // This reads the last character of the mesh's name, so an empty name throws here.
            if (mesh.name[mesh.name.Length - 1] != NotDifficultMesh)
            {
                prevMeshWasDifficult = true;
            }

            return mesh;
        }
    }
    
    [CreateAssetMenuAttribute(fileName = "ThemesContainer", menuName = "Themes")]
    public class ThemesContainer : ScriptableObject
    {
        public List<StageData> stages;
        public List<StageMeshData> meshes;
        public List<TopStuffData> topStuff;
    }
}

/*
 * Holds mesh references; SetNewMeshToNeighbor swaps the assigned neighbor filter's mesh for
 * neighborCellNewMesh and does nothing without a filter.
 */
using System;
using Assets.Scripts.Player;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Level
{
	[Serializable]
	public class ShovelEffectHelper
	{
		public Mesh		buriedObstacleMesh;
		
		public MeshFilter neighborCellFilter;
		public Mesh neighborCellNewMesh;

		public void SetNewMeshToNeighbor()
		{
			if (neighborCellFilter == null)
				return;

			neighborCellFilter.mesh = neighborCellNewMesh;
		}
		
	}
}

/*
 * Plays a timelapse of the current base. StartABuild resets world units, hides every constructed
 * object, plants trees, then runs two coroutines: one reactivates the objects one by one every
 * buildEvery seconds, the other raises the Terraformation total geometrically every
 * terraformationSpeed seconds and drives water, moss colour, tree growth and rain from it. Update
 * orbits the camera around the terrain point the trees were planted at and spins other planets.
 * ToggleBuild switches between StartABuild and StopBuild, and Start must have run first because it
 * caches the handlers, camera, particles and tree container both paths use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class TrailerEvolution : MonoBehaviour
    {
        /* DOC V2
        Ce script permet de faire une visualisation timelapse d'une création en script, sous forme de ghost building (voir wiki ghost building)

        Les options listées ci dessous permettent de choisier quoi faire spawner (objets, plantations, évolution du terrain)
        il n'y a pas d'interface utilisateur, les options de choix se passent en changeant les valeurs directement dans l'inspecteur

        Modification du terrain : *** Il est important de noter que le script ne fera que modifier les variables de "terrain", le shader du terrain doit être choisi en amont ***
        Les évolutions du terrain se font globalement via les variables "stage" qui sont placées sur toutes sortes de choses dépendantes de la valeur de l'évolution générale  

        Le script se pose dans la scène dans un GameObject appelé Evolution, lui assigner les option "objectsToPlantAround" afin de choisir la flore plantée dans la world, 
        les autres options permettent de changer la durée de construction, l'activation des particules de pluie (pour tomber sur la flore) ...
        */

        public bool cameraCentered;

        /// <summary>
        /// When true, GetNextObject passes over objects whose bounds the player's camera doesn't
        /// see, so only visible constructions reappear.
        /// </summary>
        public bool onlyWhatsOnScreen;

        /// <summary>
        /// Degrees per second the camera orbits hitPosition in StickCameraToCenter.
        /// </summary>
        public float cameraRotationSpeed;
        /// <summary>
        /// Scales the Vector3.up orbit axis; its sign sets which way the camera orbits.
        /// </summary>
        public float cameraDirectionModifier;
        /// <summary>
        /// Distance per second the camera moves along its own forward axis, which points at
        /// hitPosition right after LookAt, so a positive value closes in.
        /// </summary>
        public float cameraZoomValue;

        /// <summary>
        /// Seconds between two reactivated constructions.
        /// </summary>
        public float buildEvery;

        /// <summary>
        /// Seconds between two steps of EvolutionCoroutine.
        /// </summary>
        public float terraformationSpeed;
        /// <summary>
        /// Multiplier applied to currentTiFactor each step; 1.5 gives Terraformation totals of 1,
        /// 1.5, 2.25, 3.375 and so on.
        /// </summary>
        public float increaseTiFactor;

        /// <summary>
        /// Added to every terrain layer's base-colour lerp on each step once currentTiFactor passes
        /// startMoss.
        /// </summary>
        public int increaseMoss;
        public TerraformStage startMoss;
        /// <summary>
        /// Base colour written into every terrain layer at build start, with its lerp set to 0.
        /// </summary>
        public Color mossColor;

        /// <summary>
        /// Prefabs picked at random for each planted tree.
        /// </summary>
        public List<GameObject> objectsToPlantAround;
        /// <summary>
        /// The tree container stays hidden, and trees don't grow, until currentTiFactor passes this
        /// stage's start value.
        /// </summary>
        public TerraformStage startTreesStage;
        /// <summary>
        /// Added to each tree's uniform scale per evolution step.
        /// </summary>
        public float increasePlantsFactor;
        /// <summary>
        /// Spawn attempts per terrain hit; an attempt whose downward ray hits nothing spawns no
        /// tree.
        /// </summary>
        public int treeSpawnCount;
        /// <summary>
        /// A tree keeps growing while its x scale is at most this value, so it can end up to one
        /// increasePlantsFactor above it.
        /// </summary>
        public float treesMaxSize;
        /// <summary>
        /// Radius of the horizontal disc around the terrain hit where trees are placed.
        /// </summary>
        public float treesRadius;
        /// <summary>
        /// Degrees per second applied on each axis to every EnvironmentOtherPlanet during a build.
        /// </summary>
        public float planetRotationSpeed;

        /// <summary>
        /// Rain turns on once currentTiFactor passes this stage's start value.
        /// </summary>
        public TerraformStage rainStageStart;
        /// <summary>
        /// Rain turns off once currentTiFactor passes this stage's start value; this check wins
        /// when both stages are passed.
        /// </summary>
        public TerraformStage rainStageEnd;

        /// <summary>
        /// Copied into every water volume's WorldUnitPositioning as its start stage at build start.
        /// </summary>
        public TerraformStage waterStartPositioning;
        /// <summary>
        /// Copied into every water volume's WorldUnitPositioning as its end stage at build start.
        /// </summary>
        public TerraformStage waterEndPositioning;

        // internals
        private WorldUnitsHandler _worldunitsHandler;
        /// <summary>
        /// Constructed world objects gathered by SetWorldObjects and walked in order by
        /// GetNextObject.
        /// </summary>
        private List<WorldObject> _toConstruct = new List<WorldObject>();
        /// <summary>
        /// Index of the last object looked at; -1 at build start so the first increment reads entry
        /// 0.
        /// </summary>
        private int _indexOfContruction = 0;
        /// <summary>
        /// Set by StartABuild, cleared by StopBuild; Update does nothing while it is false.
        /// </summary>
        private bool _isEvolutioning = false;
        /// <summary>
        /// Terraformation total written on the next evolution step; restarts at 1 on each build.
        /// </summary>
        private float currentTiFactor = 1;
        /// <summary>
        /// Filled once the local player has started; GetNextObject reads it only when
        /// onlyWhatsOnScreen is set.
        /// </summary>
        private PlayerPerformances _playerPerformances;

        /// <summary>
        /// Rebuilt in StartABuild after ResetAllValues, so ResetAllValues resets the volumes
        /// gathered by the previous build.
        /// </summary>
        private List<WorldUnitPositioning> allWaterPositioning = new List<WorldUnitPositioning>();
        private TerrainVisualsHandler terrainVisualsHandler;
        /// <summary>
        /// Parent of all planted trees; hiding, showing and growing trees all go through its direct
        /// children.
        /// </summary>
        private GameObject treesContainer;

        /// <summary>
        /// Terrain point the camera orbits; it stays Vector3.zero until a planting pass hits
        /// terrain, and Update leaves the camera alone while it is zero.
        /// </summary>
        Vector3 hitPosition;

        Camera mainCamera;

        /// <summary>
        /// Found again at every build start and spun in Update.
        /// </summary>
        private List<EnvironmentOtherPlanet> planets;
        private PlayerParticles playerParticles;

        /// <summary>
        /// Caches what StartABuild and the coroutines use, and creates the empty "Trees" GameObject
        /// that holds planted trees.
        /// </summary>
        void Start()
        {
            _worldunitsHandler = Managers.GetManager<WorldUnitsHandler>();

            // The performances object is read inside this callback, only after the local player
            // has started.
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                _playerPerformances = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerPerformances();
            });

            terrainVisualsHandler = Managers.GetManager<TerrainVisualsHandler>();

            treesContainer = new GameObject("Trees");

            mainCamera = Camera.main;

            playerParticles = FindFirstObjectByType<PlayerParticles>();
        }

        public void StartABuild() {
            _isEvolutioning = true;

            // Recreates world units from a new state before any coroutine writes Terraformation.
            ResetAllValues();


            planets = new List<EnvironmentOtherPlanet>(FindObjectsByType<EnvironmentOtherPlanet>(FindObjectsSortMode.None));

            SetWorldObjects();
            // Set after SetWorldObjects so the first GetNextObject call lands on index 0.
            _indexOfContruction = -1;

            HideAllConstructions();
            // Stops coroutines of a previous build before the new ones start, so two build or
            // evolution loops never run together.
            StopAllCoroutines();
            currentTiFactor = 1;

            // Build units
            StartCoroutine(BuildObjectsCoroutine(buildEvery));
            
            // Evolve the terrain
            StartCoroutine(EvolutionCoroutine(terraformationSpeed));      
       
            // Set the water to evolve
            allWaterPositioning = new List<WorldUnitPositioning>();
            // StartCoroutine has already run each coroutine body up to its first yield, so the
            // first evolution step used the water list and terrain layers as they were before the
            // lines below.
            foreach (WaterVolume obj in FindObjectsByType<WaterVolume>(FindObjectsSortMode.None))
            {
                WorldUnitPositioning worldUnitPositioning = obj.GetComponent<WorldUnitPositioning>();
                allWaterPositioning.Add(worldUnitPositioning);
                worldUnitPositioning.GoToStart();
                // Each volume is sent to its start, then given the stages that
                // EvolutionCoroutine's per-step update works with.
                worldUnitPositioning.startTerraformStage = waterStartPositioning;
                worldUnitPositioning.endTerraformStage = waterEndPositioning;
            }

            //TURN ON FLY MODE
            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerMovable().SetFlyMode(true);

            //hide ui and hand + delete alert on trailer start
            Managers.GetManager<VisualsToggler>().SetUi(false);
            Managers.GetManager<VisualsToggler>().SetHand(false);
            FindFirstObjectByType<AlertUnlockables>().TotallyStopAlerts();

            //set the moss still , it will be updated with the coroutine

            for(int i = 0; i< terrainVisualsHandler.GetTerrainLayerDataCount(); i++) {
                // Each layer restarts at lerp 0 with mossColor as its base; EvolutionCoroutine
                // raises the lerp afterwards.
                TerrainLayerData data = terrainVisualsHandler.GetTerrainLayerData(i);
                data.SetColorBaseLerp(0);
                data.SetColorBase(mossColor);
                terrainVisualsHandler.UpdateTerrainLayer(data);
            }

            //planting
            PlantRandomTrees();
        }

        /// <summary>
        /// Clears the flag, puts the camera back at local zero and stops both coroutines; fly mode,
        /// hidden UI, trees and world units keep their state until the next StartABuild.
        /// </summary>
        private void StopBuild()
        {   
            _isEvolutioning = false;
            mainCamera.transform.localPosition = Vector3.zero;
            StopAllCoroutines();
        }

        public void ToggleBuild()
        {
            if (_isEvolutioning)
                StopBuild();        
            else
                StartABuild();
        }

        private void Update()
        {
            if (!_isEvolutioning)
                return;

            // A zero hitPosition means planting found no terrain, so the camera isn't moved.
            if (hitPosition != Vector3.zero && cameraCentered) {
                StickCameraToCenter();
            }

            foreach(EnvironmentOtherPlanet planet in planets)
            {
                // deltaTime makes the spin frame-rate independent: at planetRotationSpeed 10 each
                // axis turns 10 degrees per second.
                planet.gameObject.transform.Rotate(planetRotationSpeed * Time.deltaTime, planetRotationSpeed * Time.deltaTime, planetRotationSpeed * Time.deltaTime);
            }

        }

        void StickCameraToCenter()
        {
            // Aiming first, then orbiting keeps the camera facing hitPosition, since RotateAround
            // turns position and orientation together; speed 30 at 60 fps turns 0.5 degrees per
            // frame.
            mainCamera.transform.LookAt(hitPosition);
            mainCamera.transform.RotateAround(hitPosition, Vector3.up * cameraDirectionModifier, cameraRotationSpeed * Time.deltaTime);
            mainCamera.transform.Translate(Vector3.forward * cameraZoomValue * Time.deltaTime);
        }

        void SetWorldObjects()
        {
            // _toConstruct is cleared before the copy, so repeated builds don't stack duplicate
            // entries.
            List<WorldObject> allWorldObject = WorldObjectsHandler.Instance.GetConstructedWorldObjects();
            _toConstruct.Clear();
            foreach (WorldObject worldObject in allWorldObject)
            {
                _toConstruct.Add(worldObject);
            }
        }

        private void ResetAllValues()
        {
            float maxFloatToValidWorldCondition = 1e+31f;

            // Reset World Unit
            JsonableWorldState jsonWorldState = new JsonableWorldState();
            _worldunitsHandler.CreateAndSetUnits(jsonWorldState);

            // The Energy total is set to 1e31 right after the units are recreated.
            _worldunitsHandler.GetUnit(WorldUnitType.Energy).SetCurrentTotalValue(maxFloatToValidWorldCondition);

            foreach (WorldUnit worldUnit in _worldunitsHandler.GetAllWorldUnits()) {
                // Applied to every unit, so no per-second rate from before the reset carries into
                // the timelapse.
                worldUnit.ResetValuesPerSec();
            }

            // Reset water volume stuff
            foreach (WorldUnitPositioning positioner in allWaterPositioning) { 
                positioner.GoToStart();
            }
        }

        private void HideAllConstructions()
        {
            foreach (WorldObject worldObject in _toConstruct)
            {
                // Entries without a GameObject are skipped here, and GetNextObject skips them too.
                if (worldObject.GetGameObject() == null)
                {
                    continue;
                }

                worldObject.GetGameObject().SetActive(false);
            }
        }

        void PlantRandomTrees() {

            //rebuild every time, for the moment
            GameObjects.DestroyAllChildren(treesContainer, false);
            // Kept hidden until EvolutionCoroutine passes startTreesStage.
            treesContainer.SetActive(false);

            // Gathers every collider along the screen-centre ray up to 5000 units, with no layer
            // filter; RaycastAll returns hits in no set order.
            List<RaycastHit> hitsFound = new List<RaycastHit>(Physics.RaycastAll(mainCamera.ViewportPointToRay(new Vector3(0.5F, 0.5F, 0)), 5000));
            // Inverted mask that leaves out the common ignored layers; only the downward ground
            // rays use it.
            int layerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);

            foreach (RaycastHit hitFound in hitsFound)
            {
                if (hitFound.collider.gameObject.GetComponent<Terrain>() != null)
                {
                    //generate random forest
                    for (int i = 0; i < treeSpawnCount; i++) 
                    {
                        // Random point in a disc of radius treesRadius, laid flat on the XZ plane
                        // around the terrain hit.
                        Vector2 randomCircle = UnityEngine.Random.insideUnitCircle * treesRadius;
                        Vector3 spawnPosition = new Vector3(hitFound.point.x + randomCircle.x, hitFound.point.y, hitFound.point.z + randomCircle.y);
        
                        //make sure the tree is on the ground
                        Vector3 rayOrigin = new Vector3(spawnPosition.x, spawnPosition.y + 1000, spawnPosition.z);                    
                        Vector3 directionForPhysicRay = Vector3.up * -1;
                        RaycastHit hit;
                        // A ray straight down from 1000 units above the sampled point finds the
                        // ground height there; with no hit this attempt spawns nothing.
                        if (Physics.Raycast(new Ray(rayOrigin, directionForPhysicRay), out hit, 5000f, layerMask))
                        {
                            //spawn
                            GameObject tree = Instantiate(objectsToPlantAround[UnityEngine.Random.Range(0, objectsToPlantAround.Count)]);
                            tree.transform.parent = treesContainer.transform;
                            tree.transform.position = hit.point;

                            float offsetYPosition = -0.1f;
                            // offsetYPosition is subtracted, so with -0.1 the tree sits 0.1 units
                            // above the ground hit.
                            tree.transform.position = new Vector3(tree.transform.position.x, tree.transform.position.y - offsetYPosition, tree.transform.position.z);

                            //random rotation
                            float randomRotationZ = UnityEngine.Random.value * 360f;
                            Quaternion rot = Quaternion.Euler(0f, 0f, randomRotationZ);
                            // Euler(90,0,0) turns local up onto forward and LookRotation(up) turns
                            // forward onto world up, so the tree stands upright and
                            // randomRotationZ becomes a spin about the vertical.
                            Quaternion normalDirection = Quaternion.LookRotation(Vector3.up) * (rot * Quaternion.Euler(90, 0, 0));
                            tree.transform.rotation = normalDirection;

                            float startScale = 0.1f;
                            // Trees start at 0.1 scale and grow in EvolutionCoroutine.
                            tree.transform.localScale = new Vector3(startScale, startScale, startScale);
                        }
                        
                        // Set inside the spawn loop, so it isn't set when treeSpawnCount is 0, and
                        // with several terrain hits the last one processed wins.
                        hitPosition = hitFound.point;
                    }

                
                }
            }



        
        }

        IEnumerator BuildObjectsCoroutine(float timeRepeat)
        {

            // Runs until StopAllCoroutines; after the list ends, GetNextObject returns null every
            // tick and nothing is activated.
            while (true)
            {            
                GameObject go = GetNextObject();
                if (go != null) {
                    go.SetActive(true);
                }

                yield return new WaitForSeconds(timeRepeat);
            }
        }

        IEnumerator EvolutionCoroutine(float timeRepeat)
        {
            while (true)
            {           
                // Written before the multiply, so the first step sets 1 and the stage checks below
                // already compare against the next step's value.
                _worldunitsHandler.GetUnit(DataConfig.WorldUnitType.Terraformation).SetCurrentTotalValue(currentTiFactor);

                currentTiFactor *= increaseTiFactor;

                foreach(WorldUnitPositioning worldUnitPositioning in allWaterPositioning) {
                    // Skips volumes destroyed since they were gathered.
                    if (worldUnitPositioning != null) {
                        worldUnitPositioning.UpdateEvolutionPositioning();
                    }
                }           
                

                //LERP COLORS
                if (currentTiFactor> startMoss.GetStageStartValue())
                {
                    // Runs on every step past startMoss, each adding increaseMoss to the lerp with
                    // no cap in this loop.
                    for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
                    {
                        TerrainLayerData data = terrainVisualsHandler.GetTerrainLayerData(i);
                        data.SetColorBaseLerp(data.GetColorBaseLerp() + increaseMoss);
                        terrainVisualsHandler.UpdateTerrainLayer(data);
                    }
                }

                //INCREASE TREES            
                if (currentTiFactor > startTreesStage.GetStageStartValue())
                {
                    treesContainer.SetActive(true);
                   
                    
                    
                    Transform[] allTreesContainers = treesContainer.transform.GetComponentsInChildren<Transform>(); //get only tree container in case there are random object foun in hierarchy
                    foreach (Transform transform in allTreesContainers)
                    {
                        // GetComponentsInChildren also returns the container's own transform and
                        // deeper prefab parts; only direct children are tree roots.
                        if (transform.parent != treesContainer.transform)
                            continue;

                        // With start 0.1, step 0.3 and max 1, the scale goes 0.4, 0.7, 1.0, 1.3
                        // and then stops.
                        if (transform.localScale.x > treesMaxSize)
                            continue;

                        transform.localScale += new Vector3(increasePlantsFactor, increasePlantsFactor, increasePlantsFactor);

                        VegetationTree[] allVegetationTracker = transform.gameObject.GetComponentsInChildren<VegetationTree>();
                        foreach (VegetationTree vegetationTracker in allVegetationTracker)
                        {
                            // Runs for each VegetationTree under a tree that grew on this step.
                            vegetationTracker.UpdateConditions();
                        }
                    }
                }


                //RUUUUUAAAAIIIINNNNNN
                if (currentTiFactor > rainStageEnd.GetStageStartValue())
                {
                    // Checked first, so past the end stage rain is off even though the start stage
                    // is also passed.
                    playerParticles.SetRainParticlesEmission(0);
                }
                else if (currentTiFactor > rainStageStart.GetStageStartValue())
                {
                    // Between the two stages, simulation speed 150 and emission 200 are reapplied
                    // every step; below the start stage rain is left as it was.
                    ParticleSystem.MainModule rainParticlesEmission = playerParticles.rainParticles.main;
                    rainParticlesEmission.simulationSpeed = 150;
                    playerParticles.SetRainParticlesEmission(200);
                }


                yield return new WaitForSeconds(timeRepeat);
            }
        }

        
        /// <summary>
        /// Moves on from the current index (a build starts before index 0). It skips destroyed
        /// objects and, when set to, objects off screen, giving up after 1000 checks in one call.
        /// </summary>
        private GameObject GetNextObject()
        {
            //It is a way to avoid infinite loops.
            int loopSafe = 1000;

            // The index carries over between calls; once past the end, each call adds one and
            // breaks.
            for (int i = 0; i < loopSafe; i++)
            {
                _indexOfContruction++;
                if (_indexOfContruction >= _toConstruct.Count)
                {
                    // Past the last entry the method returns null.
                    break;
                }

                GameObject go = _toConstruct[_indexOfContruction].GetGameObject();
                if (go == null)
                {
                    continue;
                }

                // The bounds are only used by the on-screen test below.
                Bounds combinedObjBounds = BoundsHelper.GetBoundsOfChildren(go);

                if (!onlyWhatsOnScreen)
                {
                    return go;
                }

                // An off-screen object is passed over for good, because the index never comes back
                // to it.
                if (_playerPerformances.IsSeenByCamera(combinedObjBounds))
                {
                    return go;
                }
            }

            return null;
        }
    }
}

using UnityEngine;
using System.Collections;


namespace MallMiniGame{
    // Ce script sert a créér les prefabs des effets de particules nécessaires au lancé qui sont utilisés en cours du minigame
    // à soin assignés dans l'inspecteur : Les prefabs de particules
    // une fois fait : les sauvegarde dans un objet qui sera invisible sur la scène
    //  S'il est nécessaire d'ajouter des composants, l'appel peut se faire dans ce script plus bas
    public class CreateParticlesPrefabs : MonoBehaviour{
        [SerializeField] GameObject flameThrowerFXPrefab;
        [SerializeField] GameObject flameThrowerProjectile;
        [SerializeField] GameObject sodaFXPrefab;
        [SerializeField] GameObject sodaProjectile;
        [SerializeField] GameObject watermelonFXPrefab;
        [SerializeField] GameObject smokeFXPrefab;
        [SerializeField] GameObject watermelonExplosionFXPrefab;
        [SerializeField] GameObject sodaExplosionFXPrefab;
        [SerializeField] GameObject flameFXPrefab;
        [SerializeField] GameObject cornFXPrefab;
        [SerializeField] GameObject rabbitHitFXPrefab;
        [SerializeField] GameObject groudHitFxPrefab;
        [SerializeField] LayerMask flamethrowerLayerMask;

        GameObject originalObjects; // objet qui contiendra tous les effets de particules

        /// <summary>
        /// Containers and clones start at y = -500 so nothing shows before it is parented. All
        /// coroutines start in the same frame after the wait, and each finishes one frame later.
        /// </summary>
        IEnumerator Start () {
            originalObjects = new GameObject();
            originalObjects.name = "OriginalObjects";

            yield return Yielders.Get(0.1f); // attente nécessaire pour que fonctionne correctement, ce script n'est pas rendu immediatement sur le gameobject

            StartCoroutine(createFlamethrowerPrefab());
            StartCoroutine(createSodaPrefab());
            StartCoroutine(createWatermelonSpash());
            StartCoroutine(createGenericFXObject("IngredientSmoke", smokeFXPrefab, new Vector3(0, 0.15f, 0), Vector3.one, Quaternion.identity, GenericFXType.IngredientSmoke));
            StartCoroutine(createGenericFXObject("WatermelonExplosion", watermelonExplosionFXPrefab, Vector3.zero, Vector3.one, Quaternion.identity, GenericFXType.WatermelonExplosion));
            StartCoroutine(createGenericFXObject("SodaExplosion", sodaExplosionFXPrefab, Vector3.zero, Vector3.one, Quaternion.identity, GenericFXType.SodaExplosion));
            StartCoroutine(createRabbidFlamePrefab());

            StartCoroutine(createCornPrefab());
            StartCoroutine(createRabbidHitPrefab(rabbitHitFXPrefab, "RabbitHit", "RabbidHit"));
            StartCoroutine(createRabbidHitPrefab(groudHitFxPrefab, "GroundHit", "GroundHit"));
        }

        // pour le projectile du flamethrower, besoin d'instancier un effet vfx, tout en y ajoutant des composants manquant comme les colliders
        IEnumerator createFlamethrowerPrefab(){ 
            // The projectile and its FX are separate instances. The FX becomes a child of the
            // projectile once the frame has passed.
            GameObject flameThrowerProj = Instantiate(flameThrowerProjectile, new Vector3(0, -500, 0), Quaternion.identity);
            flameThrowerProj.name = flameThrowerProjectile.name;
            FlameThrower flameThrowerScript = flameThrowerProj.GetComponent<FlameThrower>();
            GameObject cloneParticle = Instantiate(flameThrowerFXPrefab, new Vector3(0, -500, 0), Quaternion.identity); // apparaît en dehors de l'écran tout d'abord
            cloneParticle.name = flameThrowerFXPrefab.name;

            // Reparenting, configuration and pool registration happen one frame after
            // instantiation, in every create method.
            yield return null;

            // SetParent runs before the local values are set, so the (0, 0, -0.15) offset is
            // relative to the projectile.
            setTransformProperties(cloneParticle, flameThrowerProj, new Vector3(0, 0, -0.15f), Vector3.one, Quaternion.identity);
            // trouve les particules enfants
            ParticleSystem mainParticleSystem = cloneParticle.transform.GetChild(0).GetComponent<ParticleSystem>();
            mainParticleSystem.loop = false;
            mainParticleSystem.gameObject.AddComponent<FlameThrowerTrigger>(); // ajout du component qui permettra de gérer le compteur de vitesse lors du retour de collision

            // ajout du component pour détécter la collision
            var collision = mainParticleSystem.collision;
            collision.enabled = true;
            collision.type = ParticleSystemCollisionType.World; // en "world" selon l'exemple fourni par unity
            collision.mode = ParticleSystemCollisionMode.Collision3D;
            collision.sendCollisionMessages = true; // permet d'envoyer les messages quand il y a collision
            collision.collidesWith = flamethrowerLayerMask; // sélectionne le calque unknown pour qu'il ne tombe pas au sol et s'éteigne immediatement

            // trouve les particules de fumee petit plan la
            ParticleSystem secondaryParticleSystem = mainParticleSystem.transform.GetChild(0).GetComponent<ParticleSystem>();

            // permet de lier les effets à la fin de la boucle de jeu
            flameThrowerScript.attachedFlame = mainParticleSystem;
            // FlameThrower gets references to the clone's own systems, not to the prefab asset.
            flameThrowerScript.attachedSmoke = secondaryParticleSystem;

            // ajoute l'objet dans le poolManager
            itemChameleonGun.poolManager.AddObjectInOriginalObjects(typeof(FlameThrower), "HotPepper", flameThrowerProj);

            // met en enfant dans le parent d'effets de particles
            flameThrowerProj.transform.SetParent(originalObjects.transform);
        }

        // pour le projectile du soda, besoin d'instancier un effet vfx, tout en y ajoutant des composants manquant comme les colliders
        IEnumerator createSodaPrefab(){ 
            GameObject missileProj = Instantiate(sodaProjectile, new Vector3(0, -500, 0), Quaternion.identity);
            missileProj.name = sodaProjectile.name;
            Missile missileScript = missileProj.GetComponent<Missile>();
            GameObject cloneParticle = Instantiate(sodaFXPrefab, new Vector3(0, -500, 0), Quaternion.identity);
            cloneParticle.name = sodaFXPrefab.name;

            yield return null;

            // The soda FX hangs under the missile's trail parent, turned 180° around Y, and not
            // under the missile root.
            setTransformProperties(cloneParticle, missileScript.trailParticleSystemParent.gameObject, Vector3.zero, Vector3.one, Quaternion.Euler(0,180,0));

            // trouve les particules enfants
            ParticleSystem mainParticleSystem = cloneParticle.transform.GetChild(0).GetComponent<ParticleSystem>();
            // The trail is the first child of the FX clone, not the clone root.
            missileScript.trailParticleSystem = mainParticleSystem;

            // ajoute l'objet dans le poolManager
            itemChameleonGun.poolManager.AddObjectInOriginalObjects(typeof(Missile), "SodaCan", missileProj);

            // met en enfant dans le parent d'effets de particles
            missileProj.transform.SetParent(originalObjects.transform);
        }

        // on créé le prefab de l'effet de la watermelon avec le personnalisé qui permet de gérer les fragments
        IEnumerator createWatermelonSpash(){
            GameObject cloneParticle = Instantiate(watermelonFXPrefab, new Vector3(0, -500, 0), Quaternion.identity);
            cloneParticle.name = watermelonFXPrefab.name;

            yield return null;

            // on ajoute le script qui gere les fragments et toute la logique
            WatermelonSplatter splatterScript = cloneParticle.AddComponent<WatermelonSplatter>();

            // trouve les particules enfants
            ParticleSystem mainParticleSystem = cloneParticle.transform.GetChild(0).GetComponent<ParticleSystem>();
            mainParticleSystem.loop = false;
            
            // trouve le composant qui gère les petits bouts
            ParticleSystem secondaryParticleSystem = mainParticleSystem.transform.GetChild(0).GetComponent<ParticleSystem>();
            // Both levels are set to non-looping, so the splash and the pieces each play a single
            // cycle.
            secondaryParticleSystem.loop = false;

            splatterScript.splatterParticleSystem = mainParticleSystem;
            splatterScript.piecesParticleSystem = secondaryParticleSystem;

            itemChameleonGun.poolManager.AddObjectInOriginalObjects(typeof(WatermelonSplatter), "", cloneParticle);

            // met en enfant dans le parent d'effets de particles
            cloneParticle.transform.SetParent(originalObjects.transform);
        }

        // créé n'importe quel effet dont il y aura standby et qui pourra être add dans un objet avec un component GenericFXController
        // pour le moment, ce component n'a pas de fonctionnalités mais il le sera peut-être dans l'avenir
        IEnumerator createGenericFXObject(string _objectName, GameObject _prefab, Vector3 _localPosition, Vector3 _localScale, Quaternion _localRotation, GenericFXType _type){
            GameObject obj = createObjectWithName(_objectName);
            GenericFXController script = obj.AddComponent<GenericFXController>();

            GameObject cloneParticle = Instantiate(_prefab, new Vector3(0, -500, 0), Quaternion.identity);
            yield return null;

            setTransformProperties(cloneParticle, obj, _localPosition, _localScale, _localRotation);

            // trouve les particules enfants
            ParticleSystem mainParticleSystem = cloneParticle.transform.GetChild(0).GetComponent<ParticleSystem>();
            // Only the first-child system is set to non-looping. Any deeper systems keep the
            // prefab's setting.
            mainParticleSystem.loop = false;

            script.connectedParticle = mainParticleSystem;
            script.fxType = _type;

            // ajoute l'objet dans le poolManager
            itemChameleonGun.poolManager.AddObjectInOriginalObjects(typeof(GenericFXController), _type.ToString(), obj);

            // met en enfant dans le parent d'effets de particles
            obj.transform.SetParent(originalObjects.transform);
        }

        // permet de créér le prefab d'effet de feu pour la fin du minigame
        IEnumerator createRabbidFlamePrefab(){
            GameObject obj = createObjectWithName("RabbidFlame");
            RabbidsFlame script = obj.AddComponent<RabbidsFlame>();
            // The flame controller is pooled disabled. It stays off until something else enables
            // it.
            script.enabled = false;

            GameObject cloneParticle = Instantiate(flameFXPrefab, new Vector3(0, -500, 0), Quaternion.identity);
            yield return null;

            setTransformProperties(cloneParticle, obj, Vector3.zero, Vector3.one, Quaternion.identity);

            ParticleSystem mainParticleSystem = cloneParticle.transform.GetChild(0).GetComponent<ParticleSystem>();
            ParticleSystem secondaryParticleSystem = mainParticleSystem.transform.GetChild(0).GetComponent<ParticleSystem>();

            script.mainParticleSystem = mainParticleSystem;
            script.secondaryParticleSystem = secondaryParticleSystem;

            itemChameleonGun.poolManager.AddObjectInOriginalObjects(typeof(RabbidsFlame), "", obj);

            // met en enfant dans le parent d'effets de particles
            obj.transform.SetParent(originalObjects.transform);
        }

        IEnumerator createCornPrefab(){
            GameObject obj = createObjectWithName("CornProjectile");
            CornFx script = obj.AddComponent<CornFx>();

            GameObject cloneParticle = Instantiate(cornFXPrefab, new Vector3(0, -500, 0), Quaternion.identity);
            yield return null;

            setTransformProperties(cloneParticle, obj, Vector3.zero, Vector3.one, Quaternion.identity);

            // Unlike the other effects, the corn emitter sits on the clone root itself, so
            // GetChild(0) here already gives the secondary system.
            ParticleSystem mainParticleSystem = cloneParticle.transform.GetComponent<ParticleSystem>();
            ParticleSystem secondaryParticleSystem = mainParticleSystem.transform.GetChild(0).GetComponent<ParticleSystem>();

            mainParticleSystem.loop = false;
            mainParticleSystem.playOnAwake = false;
            // These override the prefab's lifetime (5) and speed (6) for the secondary corn
            // particles.
            secondaryParticleSystem.startLifetime = 5;
            secondaryParticleSystem.startSpeed = 6;

            //= ajouter le component qui gère les collisions
            CornFXTrigger cornTrigger = secondaryParticleSystem.gameObject.AddComponent<CornFXTrigger>();
            cornTrigger.collisionReceiverScript = script;
            cornTrigger.mParticleSystem = secondaryParticleSystem;;

            //====
            // ajoute le component de collision sur les particules
            var collision = secondaryParticleSystem.collision;
            collision.enabled = true;
            collision.type = ParticleSystemCollisionType.World; // en "world" selon l'exemple fourni par unity
            collision.mode = ParticleSystemCollisionMode.Collision3D;
            collision.sendCollisionMessages = true; // permet d'envoyer les messages quand il y a collision
            //====

            script.mainParticleSystem = mainParticleSystem;
            script.secondaryParticleSystem = secondaryParticleSystem;

            itemChameleonGun.poolManager.AddObjectInOriginalObjects(typeof(CornFx), "", obj);

            // met en enfant dans le parent d'effets de particles
            obj.transform.SetParent(originalObjects.transform);
        }

        // prefab d'effet de wipe avec composant custom qui permettra de lancer les events d'annonces lors du choc
        IEnumerator createRabbidHitPrefab(GameObject _prefab, string _name, string _id){
            GameObject obj = createObjectWithName(_name);
            CornHit script = obj.AddComponent<CornHit>();

            GameObject cloneParticle = Instantiate(_prefab, new Vector3(0, -500, 0), Quaternion.identity);
            yield return null;

            setTransformProperties(cloneParticle, obj, Vector3.zero, Vector3.one, Quaternion.identity);

            // As with corn, the main system is on the clone root.
            ParticleSystem mainParticleSystem = cloneParticle.transform.GetComponent<ParticleSystem>();
            ParticleSystem secondaryParticleSystem = mainParticleSystem.transform.GetChild(0).GetComponent<ParticleSystem>();

            script.mainParticleSystem = mainParticleSystem;
            script.secondaryParticleSystem = secondaryParticleSystem;
            script.id = _id;

            // ajoute l'objet dans le poolManager
            itemChameleonGun.poolManager.AddObjectInOriginalObjects(typeof(CornHit), _id, obj);

            // met en enfant dans le parent d'effets de particles
            obj.transform.SetParent(originalObjects.transform);
        }

        /// <summary>
        /// Every holder starts at y = -500 with unit scale, so it is off screen until a pooled user
        /// moves it.
        /// </summary>
        GameObject createObjectWithName(string _name){
            return new GameObject(){ // ajoute les objets qui lui sont necessaires
                transform = { position = new Vector3(0, -500, 0), localScale = Vector3.one },
                name = _name
            };
        }

        /// <summary>
        /// SetParent keeps the world position, so the three local values must be assigned after it
        /// to end up relative to _parent.
        /// </summary>
        void setTransformProperties(GameObject _object, GameObject _parent, Vector3 _localPosition, Vector3 _localScale, Quaternion _localRotation){
            _object.transform.SetParent(_parent.transform);
            _object.transform.localPosition = _localPosition;
            _object.transform.localScale = _localScale;
            _object.transform.localRotation = _localRotation;
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GartaLin.Classes;
using uFrame.Kernel;
using uFrame.IOC;
using System.Linq;
using System;
using GartaLin.Components;

namespace GartaLin.Services {

    /// <summary>
    /// Editor-only bot: while enabled, it clicks ranked targets, runs task updates and tries spells
    /// at a raised time scale.
    /// </summary>
    [WBClassAlias("bs")]
    public class BotService : SystemServiceMonoBehavior {

        [Inject] public InputService inputService;
        [Inject] public WorkerManager workerManager;
        [Inject] public TaskService taskService;
        [Inject] public ResourceManager resourceManager;
        [Inject] public SpellService spellService;

        bool isEnabled;
        bool isAutoDisable;                
        public float timeScale = 5f;

        public override void Setup() {
            base.Setup();
        }

        public void Toggle(bool flag) {
            isEnabled = flag;
            // Time.timeScale is global, so disabling the bot sets it to 1, not to any earlier
            // value.
            Time.timeScale = isEnabled ? timeScale : 1;
        }

        Timer tickSummaryCache = new Timer(5);
        MineProducingBuilding[] _producingBuildingCache;
        Classes.Path.Path[] _producingBuildingPaths;

        ResourceMapEntity[] allCache;

        public void Update() {

            /** Реагируем только если ивенты уже прогружены (в редакторе) */
            if (Application.isEditor && uFrameKernel.IsKernelLoaded) {

                // allCache is rebuilt only when tickSummaryCache ticks. Between ticks the same
                // FindObjectsOfType result is reused.
                if(tickSummaryCache.Tick()) {
                    allCache = null;
                }

                // The win panel sets isAutoDisable, and the bot switches off here on a later frame
                // and restores the time scale.
                if (isAutoDisable && isEnabled) {
                    isEnabled = !isEnabled;
                    isAutoDisable = false;
                    Time.timeScale = isEnabled ? timeScale : 1;
                }

                if (isEnabled) {

                    // Reapplied every frame, so any other change to timeScale is overridden while
                    // the bot is enabled.
                    Time.timeScale = timeScale;

                    // isCanProcess lets only one ProcessAILogic pass run at a time.
                    if(isCanProcess){
                        StartCoroutine(ProcessAILogic());
                    }
                }
            }
        }

        bool isCanProcess = true;
        public IEnumerator ProcessAILogic() {
            
            isCanProcess = false;

            // Known modal frames are closed first, so clicks in this pass reach the map.
            if (inputService.GetCurrentFrame() != null) {
                
                if (inputService.GetCurrentFrame() == "ui-win-panel") {
                    
                    isAutoDisable = true;
                    
                } else if (inputService.GetCurrentFrame() == "ui-briefing") {
                    FindObjectOfType<UIBriefingPanel>().Close();
                } else if (inputService.GetCurrentFrame() == "ui-equipment-unlocked") {
                    FindObjectOfType<UIEquipmentUnlockedWindow>().Close();
                }
            }

            yield return null;

            /** Делаем 10 итераций обработки ресурсов */
            for (int i = 0; i < 10; i++) {
                taskService.Update();
            }

            yield return null;

            /** Все доступные цели */
            cacheList.Clear();
                // Targets are gathered once per pass and reused across the yields below.
                cacheList.AddRange(GetAvailableTargets());

            /** По очереди посылаем рабочих на все цели */
            foreach (WorkerEntity.eWorkerType workerType in Enum.GetValues(typeof(WorkerEntity.eWorkerType))) {

                if (workerManager.GetFreeWorkerCount(workerType) > 0) {
                    
                    for (int i = 0; i < cacheList.Count && workerManager.GetFreeWorkerCount(workerType) > 0; i++) {

                        if (cacheList[i] != null) {

                            // Simulates a tap, and objects without OnInputDown ignore it.
                            cacheList[i].GetGameObject ().SendMessage ("OnInputDown", SendMessageOptions.DontRequireReceiver);

                            /** Делаем 10 итераций обработки ресурсов */
                            for (int j = 0; j < 10; j++) {
                                taskService.Update();
                            }
                        }

                        // At most one target is handled per frame.
                        yield return null;
                    }
                }                                                
            }

            yield return null;

            /** Используем спелы. (при вызове спела найдёт цели сама) */
            spellService.TryUseAnySpell();

            yield return null;
            isCanProcess = true;
        }

        List<ITaskTarget> cacheList = new System.Collections.Generic.List<ITaskTarget>();
        /** Вернём дружественные сущности, которые мы может кликнуть прямо сейчаc (разбил на чанки, только по-первому уровню) */
        IEnumerable<ITaskTarget> GetAvailableTargets() {

            /** Флаг, Есть ли:
             * - сущности, на которых ещё не был построен строится главное здание,
             * - главное здание,
             * - здания, которые производят ресурсы
             */
            bool haveHighPriorityObjects = false;

            /** "Кеширование кадра" для оптимализации */
            /** Выбираем только дружественные выделяемые объекты, с которыми можно взаимодействовать в данный момент */
            if(allCache == null){
                allCache = FindObjectsOfType<ResourceMapEntity>();
            }
            IEnumerable<ResourceMapEntity> list = allCache;
            // Ratings add up, e.g. a target with a guid that is also a MineProducingBuilding gets
            // 9 + 10 = 19.
            list = list.Where(x => x != null && taskService.IsAvailableForBot(x) && taskService.IsClickable(x)).OrderByDescending(x => {
                
                float rating = 0;

                /** Сущностям, на которых ещё не был построен строится главное здание, назначаем высший приоритет */
                if (!string.IsNullOrEmpty (x.guid)) {
                    rating += 9;
                    // This flag is set inside the sort key, so it is only valid after ToList has
                    // forced the sort, before it is read below.
                    haveHighPriorityObjects = true;
                }

                /** Здания, на которых ещё не был построен строится главное здание, назначаем высший приоритет */
                if (x is MainBuilding) {
                    rating += 9;
                    haveHighPriorityObjects = true;
                }

                /** Здания имеют высокий приоритет */
                if (x is BaseBuilding) {
                    
                    if (x is MineProducingBuilding) {
                        rating += 10;
                        haveHighPriorityObjects = true;
                    }else{
                        rating += 2;
                    }
                }

                /**491014: #Bot: Если текущие ресурсы заполнены, то в приоритет взять рисоварку, чтобы построить караван */
                if (x is ResourceRestoreable) {
                    
                    var produce = x.GetProduce();

                    if (produce != null && produce.Length > 0) {
                        
                        // An amount below 0.2 adds 10, otherwise 5 is subtracted.
                        float amount = resourceManager.GetResourceAmount(produce[0].Type);
                        
                        if (amount < 0.2f) {
                            rating += 10;
                        }else{
                            rating -= 5;
                        }
                    }
                }

                return rating;
            }).ToList();

            /** Взвешиваем по приорететы по пути, основываясь на факторах, которые вычислсены ранее, пути кешируются */
            if(_producingBuildingCache == null){
                _producingBuildingCache = FindObjectsOfType<MineProducingBuilding>();
                // Paths are built on first use, and this class never clears that cache.
                _producingBuildingPaths = _producingBuildingCache.Select(x=>taskService.GetPathToTarget(x)).ToArray();
                _producingBuildingCache.OrderBy(x=>taskService.GetPathToTarget(x).GetBarriersCount());
            }

            /** Если приоритетных целей нет */
            if (!haveHighPriorityObjects) {
                
                // OrderBy is stable, so targets that block a path move to the front but keep their
                // rating order among themselves.
                list = list.OrderBy(x => {

                    /** То присваиваем объектам, находящимся на пути к строящимся сущностям, высокий приоритет */
                    for (int j = 0; j < _producingBuildingPaths.Length; j++) {
                        
                        if (_producingBuildingPaths[j].HasBarrier(x.GetGameObject())) {
                            return 0;
                        }
                    }

                    /** Иначе возвращаем 1 */
                    return 1;
                });
            }

            /** Не берём цели, если все что сейчас производится - уже максимально можно */
            list = list.Where(x=>{

                if(x is ResourceRestoreable){

                    var produce = x.GetProduce();

                    if(produce != null && produce.Length > 0){

                        if(resourceManager.IsMaxResource(produce[0].Type)){
                            return false;
                        }
                    }
                }

                /** Не берём торговца, если денег много */
                if(x is TraderEntity){

                    var produce = x.GetProduce();

                    if(produce != null && produce.Length > 0){

                        // Traders are skipped while their produced resource is above 0.5.
                        if(resourceManager.GetResourceAmount(produce[0].Type) > 0.5f){
                            return false;
                        }
                    }
                }

                return true;
            });

            return list.Select(x=>x as ITaskTarget);
        }

        public void OnGUI() {
            if (isEnabled) {

                GUILayout.BeginArea (new Rect (0, 0, 300f, 100f));
                GUILayout.Label ("AI enabled");
                GUILayout.EndArea ();
            }
        }
    }
}

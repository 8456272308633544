/*
 * Drives the first training mission as a chain of steps, each started by a camera position, a
 * dialog ending or a squad event. Update watches the camera's x to detect reaching the enemy base
 * and then coming back. After that, handlers detach themselves from DialogSystem.OnDialogEnd or
 * AllSquadsController events and attach the next step's handlers, so each step reacts only while
 * it is current. Coroutines put fixed delays between steps. The chain ends by spawning enemy
 * squads repeatedly until either base is destroyed, which picks the win or lose dialog.
 */
using UnityEngine;
using AI;
using UnityEngine.Events;
using System.Collections;
using NaughtyAttributes;

/// <summary>
/// Singletons are read in StartTraining, not Start, except dialog; nothing that uses allSquads,
/// objective or camTransform may run before that coroutine assigns them.
/// </summary>
public class Training_1 : MonoBehaviour
{
    [Header("Цели на этой миссии")]
    [SerializeField]
    private ObjectivesSO objectives;
    [Header("Событие спауна русских")]
    [Space]
    [SerializeField]
    private UnityEvent russiansSpawned = new UnityEvent();

    [Header("Диапазон спауна врагов")]
    [MinMaxSlider(30, 120)]
    [SerializeField]
    private Vector2 enemySpawnDiapasone = new Vector2(45f, 70f);

    [Header("Диалог при старте уровня")]
    [Space]
    [SerializeField]
    private Dialog StartDialog;

    [Header("Диалог при виде росийской базы")]
    [SerializeField]
    private Dialog OnRusBaseFinded;

    [Header("Диалог при возвращении на базу")]
    [SerializeField]
    private Dialog OnBaseReturn;

    [Header("Выражение, если отряд слишком мал")]
    [SerializeField]
    private Dialog SquadIsVerySmall;

    [SerializeField]
    private Dialog SquadIsVerySmall2;

    [Header("Выражение, если размер отряда достаточен")]
    [SerializeField]
    private Dialog SpawnNormalSquad;

    [SerializeField]
    private Dialog SpawnNormalSquad2;

    [Header("Отряд создан")]
    [SerializeField]
    private Dialog OnSquadInstantiate;

    [Header("Создан второй отряд")]
    [SerializeField]
    private Dialog OnSecondSquadInstantiated;

    [Header("Появился русский отряд")]
    [SerializeField]
    private Dialog OnRussiansSpawned;

    [Header("Фразы при победе")]
    [SerializeField]
    private Dialog OnWin;

    [Header("Фраза при поражении")]
    [SerializeField]
    private Dialog OnLose;
    
    /// <summary>
    /// Stays null until StartTraining assigns it after its 0.8 second wait; Update checks it first,
    /// so neither camera check can reach objective or dialog before they are set.
    /// </summary>
    private Transform camTransform;

    private AllSquadsController allSquads;

    private DialogSystem dialog;

    private Objective objective;

    [Space]
    [Header("Объекты канваса для тренировки")]
    [SerializeField]
    private GameObject topZone;

    [SerializeField]
    private GameObject spawnText;

    [SerializeField]
    private GameObject activateSquadText;

    [Space]
    [SerializeField]
    private GameObject bottomZone;

    [SerializeField]
    private GameObject disableSquadText;

    /// <summary>
    /// Phase flags for Update: rusBaseFinded turns true at x 38.5 or more, then returnedToBase at x
    /// 2.7 or less; neither is reset, so each phase fires once.
    /// </summary>
    private bool rusBaseFinded;
    
    private bool returnedToBase;


    private void Start()
    {
        //Скрываем выражения
        topZone.SetActive(false);
        spawnText.SetActive(false);
        activateSquadText.SetActive(false);
        bottomZone.SetActive(false);
        disableSquadText.SetActive(false);

        //Запускаем коуртину
        StartCoroutine(StartTraining());
        
        dialog = DialogSystem.instance;
    }

    private void Update()
    {
        // Until the enemy base is seen only the forward check runs; the return check starts the
        // frame after.
        if(!rusBaseFinded)
        {
            // x 38.4 does nothing; x 38.5 triggers, and the flag set right away stops it repeating
            // next frame.
            if(camTransform != null && camTransform.position.x >= 38.5f)
            {
                rusBaseFinded = true;

                objective.Set(objectives.Get("goto_fr_base"));

                dialog.StartDialog(OnRusBaseFinded);
            }
        }

        else
        {
            if(!returnedToBase)
            {
                if(camTransform != null && camTransform.position.x <= 2.7f)
                {
                    returnedToBase = true;

                    // Sets the camera's right limit to 4; CreateRussians raises it to 100 again.
                    MoveCamera.instance.CameraEndMoveRight = 4f;

                    // The listener is attached before StartDialog so this dialog's end leads to
                    // OnBaseReturnDialogEnd.
                    dialog.OnDialogEnd.AddListener(OnBaseReturnDialogEnd);

                    dialog.StartDialog(OnBaseReturn);

                    objective.Set(objectives.Get("hire_squad_1"));
                }
            }
        }
    }


    /// <summary> Коуртина, запуская при старте уровня </summary>
    private IEnumerator StartTraining()
    {
        // Waits a frame before reading AiManager.team2 and AllSquadsController.instance.
        yield return null;

        // Enemy AI is switched off for the tutorial; CreateRussians spawns enemy squads itself.
        if (AiManager.team2)
            AiManager.team2.AIEnabled = false;

        if (AllSquadsController.instance)
            allSquads = AllSquadsController.instance;

        yield return null;

        if (AviableSoldiers.instance)
            AviableSoldiers.instance.ShowMoneyAndWoodCount(false);

        //Иногда ссылка на этот класс становится null, поэтому ищем вручную
        if (allSquads == null)
            allSquads = AllSquadsController.instance;

        //Изменяем верхнюю зону кликабельности
        if (CanvasManager.instance)
        {
            CanvasManager.instance.ResizeTopZone(topZone.GetComponent<RectTransform>(),
                                                 2.8f);

            CanvasManager.instance.ResizeBottomZone(bottomZone.GetComponent<RectTransform>(),
                                                 3.0f);
        }

        // Assigned before camTransform, so Update never calls objective.Set while it is null.
        objective = Objective.instance;

        //Скрываем тавер у русской базы
        SoldiersBase.team2.BaseDestoy.HideObjects(BaseDestroying.DestroyablePart.Tower,
                                                  BaseDestroying.DestroyablePart.TentFront,
                                                  BaseDestroying.DestroyablePart.TentSide);

        //Выключаем холмы у пушек
        CreateBackCanons.instance.SetCanonTeamsHillsActive(false, false);
        
        //Убивавем звук монет
        MoneyManager.instance.PlayCoinsSound = false;


        //Выключаем кнопку смены команды
        CanvasManager.instance.TeamButton.gameObject.SetActive(false);

        
        //Подождем, пока загрузятся части игры
        yield return new WaitForSeconds(0.8f);
        

        // From here Update starts comparing the camera's x against 38.5.
        camTransform = MoveCamera.instance.transform;


        //Воспроизводим первый диалог
        dialog.StartDialog(StartDialog);


        // First objective; Update replaces it with goto_fr_base once the base is reached.
        objective.Set(objectives.Get("goto_ru_base"));

    }

    private void OnBaseReturnDialogEnd()
    {
        // Removing itself first makes this run once, so later dialogs ending do not call it again.
        dialog.OnDialogEnd.RemoveListener(OnBaseReturnDialogEnd);

        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.LineInf);

        //Подписываемся, чтобы увидеть, сколько солдат было наложено на отряд
        allSquads.squadTryToCreate += OnSoldiersTryToInstantiate;
        // Both stay subscribed until OnSoldiersTryToInstantiate accepts a squad of 4 or more.
        allSquads.soldiersToSquadAdded += OnSoldiersAdd;
    }

    private void OnSoldiersAdd(InfantrySquadType squadType, int count)
    {
        // Acts on each soldiersToSquadAdded event with 12 or more soldiers; a count of 11 does
        // nothing.
        if(count >= 12)
        {
            dialog.StartDialog(SpawnNormalSquad);
            dialog.OnDialogEnd.AddListener(OnNormalSquadDialogEnd);
        }
    }

    private void OnNormalSquadDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnNormalSquadDialogEnd);

        // Shows the top tap zone with the spawn hint; OnSoldiersTryToInstantiate hides them once a
        // squad is accepted.
        topZone.SetActive(true);

        spawnText.SetActive(true);
    }

    /// <summary> Метод, срабатывающий в тот момент, когда наложение на отряд завершено </summary>
    /// <param name="squadType"></param>
    /// <param name="count"></param>
    /// <param name="hasOfficer"></param>
    /// <param name="hasFlagman"></param>
    /// <param name="hasFleitman"></param>
    private void OnSoldiersTryToInstantiate(InfantrySquadType squadType, 
                                            int count,
                                            bool hasOfficer, 
                                            bool hasFlagman, 
                                            bool hasFleitman)
    {
        //Если отряд слишком мал, говорим об этом и ждем, пока он станет больше
        if( count <= 3)
        {
            // Sets DisableSpawn and returns with subscriptions kept, so the next attempt is
            // checked again: 3 soldiers is refused, 4 goes on.
            allSquads.DisableSpawn = true;

            dialog.StartDialog(SquadIsVerySmall);

            return;
        }


        topZone.SetActive(false);
        spawnText.SetActive(false);
        
        // The camera stays locked until OnSquadCreated's 6 second wait ends.
        MoveCamera.instance.CameraEnabled = false;

        //Отписка
        allSquads.squadTryToCreate -= OnSoldiersTryToInstantiate;
        allSquads.soldiersToSquadAdded -= OnSoldiersAdd;

        StartCoroutine(OnSquadCreated());

        // Completes hire_squad_1; OnFirstSquadCreated sets the next objective after the dialog.
        objective.Complete();
    }

    private IEnumerator OnSquadCreated()
    {
        // Waits a frame after the accept handler returns before disabling squads and buttons.
        yield return null;

        //Выключаем все отряды последней тренировки
        allSquads.DisabelAllSquads();

        //Скрываем кликабельные зоны
        CanvasManager.instance.HideClickZone();

        //Выключаем кнопки создания отрядов
        AviableSoldiers.instance.SetButtonsActive(false, AviableSoldiers.ButtonType.LineInf);


        //Ждем создания солдат на поле
        yield return new WaitForSeconds(6f);


        // Camera control returns only after the 6 second wait for soldiers to appear.
        MoveCamera.instance.CameraEnabled = true;

        //Выводим диалог
        dialog.OnDialogEnd.AddListener(OnFirstSquadCreated);
        // Listener attached before the dialog starts, so its end reaches OnFirstSquadCreated.
        dialog.StartDialog(OnSquadInstantiate);
    }

    private void OnFirstSquadCreated()
    {
        dialog.OnDialogEnd.RemoveListener(OnFirstSquadCreated);

        // Hiring is allowed again for the second squad, with the checks in
        // OnSecondSquadInstantiate.
        AviableSoldiers.instance.SetButtonsActive(true,
                                                  AviableSoldiers.ButtonType.LineInf);

        objective.Set(objectives.Get("hire_squad_2"));

        allSquads.squadTryToCreate += OnSecondSquadInstantiate;

        allSquads.soldiersToSquadAdded += OnSecondSquadAdd;
    }

    private void OnSecondSquadAdd(InfantrySquadType squadType, int count)
    {
        // Only an exact count of 250 plays SpawnNormalSquad2; 249 or 251 do not. No listener is
        // added, so the chain does not wait on this dialog.
        if (count == 250)
        {
            dialog.StartDialog(SpawnNormalSquad2);
        }
    }

    private void OnSecondSquadInstantiate(InfantrySquadType squadType,
                                          int count,
                                          bool hasOfficer,
                                          bool hasFlagman,
                                          bool hasFleitman)
    {
        // The second squad needs at least 6 soldiers: 5 is refused, 6 goes on.
        if ( count < 6)
        {
            //Если отряд слишком мал, говорим об этом и ждем, пока он станет больше
            allSquads.DisableSpawn = true;

            dialog.StartDialog(SquadIsVerySmall2);

            return;
        }


        AviableSoldiers.instance.SetButtonsActive(false,
                                                  AviableSoldiers.ButtonType.LineInf);

        //Отписка от события
        allSquads.squadTryToCreate -= OnSecondSquadInstantiate;

        allSquads.soldiersToSquadAdded -= OnSecondSquadAdd;

        StartCoroutine(OnSecondSquadCreated());

        // Camera locks here and is unlocked only in OnSquadStateChanged after the player
        // deselects.
        MoveCamera.instance.CameraEnabled = false;

        objective.Complete();
    }

    private IEnumerator OnSecondSquadCreated()
    {
        // Buttons are disabled again at coroutine start, before the 5 second wait.
        AviableSoldiers.instance.SetButtonsActive(false,
                                                  AviableSoldiers.ButtonType.LineInf);


        yield return new WaitForSeconds(5f);

        //Запускаем диалог
        dialog.StartDialog(OnSecondSquadInstantiated);

        // Listener attached right after StartDialog; its end leads to OnSecondSquadStartDialogEnd.
        dialog.OnDialogEnd.AddListener(OnSecondSquadStartDialogEnd);
    }


    /// <summary> Метод, срабатывающий, когда создался вторая группа </summary>
    private void OnSecondSquadStartDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnSecondSquadStartDialogEnd);

        //Если у нас осталось 2 группы, значит, более новый отряд должен работать, а старый нет
        if (allSquads.SelectedSquads.HasSquads)
        {
            // When any squad is selected, selects index 1 of the team's line infantry squads, the
            // second in that list.
            allSquads.GetTeamInfantrySquadsOfType(true,
                                                  InfantrySquadType.LineInfantry)[1].SetSelected(true);
        }


        //Включаем нижнюю зону кликабельности
        bottomZone.SetActive(true);

        disableSquadText.SetActive(true);

        //Подписываемся, чтобы было видно, когда мы выделили отряд
        allSquads.SelectedSquads.OnActiveSquadChanged.AddListener(OnActivatedSquadChanged);

        // squad_practice stays the objective until CreateRussians completes it.
        objective.Set(objectives.Get("squad_practice"));
    }
    
    /// <summary>
    /// The handler detaches and the tutorial goes on only once a change leaves no squad active.
    /// </summary>
    private void OnActivatedSquadChanged(bool hasActiveSquad)
    {
        // Changes that still leave a squad active are ignored and keep the subscription.
        if (hasActiveSquad)
            return;

        //Отписываемся, чтобы не беспокоиться лишний раз
        allSquads.SelectedSquads.OnActiveSquadChanged.RemoveListener(OnActivatedSquadChanged);

        bottomZone.SetActive(false);
        disableSquadText.SetActive(false);


        // Camera stays locked during the 1 second wait in OnSquadStateChanged.
        MoveCamera.instance.CameraEnabled = false;


        if (!hasActiveSquad)
            StartCoroutine(OnSquadStateChanged());
    }

    private IEnumerator OnSquadStateChanged()
    {
        yield return new WaitForSeconds(1f);

        MoveCamera.instance.CameraEnabled = true;

        //Включаем верхнюю зону кликабельности
        topZone.SetActive(true);

        activateSquadText.SetActive(true);


        // Next activation change is handled by SquadActivated.
        allSquads.SelectedSquads.OnActiveSquadChanged.AddListener(SquadActivated);
    }

    private void SquadActivated(bool squadActivated)
    {
        // The argument is not read: the first activation change of any kind after the prompt moves
        // on.
        allSquads.SelectedSquads.OnActiveSquadChanged.RemoveListener(SquadActivated);

        topZone.SetActive(false);
        activateSquadText.SetActive(false);

        StartCoroutine(CreateRussians());
    }

    private IEnumerator CreateRussians()
    {
        // Second flag true turns on the enemy side's cannon hill, both off since StartTraining.
        CreateBackCanons.instance.SetCanonTeamsHillsActive(false, true);

      
        //Ждем создания холмов
        yield return new WaitForSeconds(6f);
        // Completes squad_practice once the 6 second wait ends.
        objective.Complete();
        MoveCamera.instance.CameraEnabled = true;

        //Позволяем игроку свободно посмотреть русскую базу
        MoveCamera.instance.CameraEndMoveRight = 100f;


        //Заупскаем появление русской атаки
        if (AiManager.team2)
        {
            // The first enemy squad has 12 soldiers, with the same flags as the repeated spawns
            // below.
            AiManager.team2.InstantiatePvtSquad(12, 
                                                true, 
                                                false,
                                                false);
            
            yield return new WaitForSeconds(1f);

            dialog.StartDialog(OnRussiansSpawned);

            // Raises the inspector event; ?. skips the call when it is null.
            russiansSpawned?.Invoke();
            dialog.OnDialogEnd.AddListener(OnRussianDialogEnd);

            objective.Set(objectives.Get("destroy_ru_base"));

            // Repeats until LevelSettings reports the game ended; int Random.Range excludes 26, so
            // each squad has 3 to 25 soldiers, after a pause drawn from enemySpawnDiapasone.
            while (!LevelSettings.instance.GameEnded)
            {
                yield return new WaitForSeconds(CachedMath.RandomValueFromVector2(enemySpawnDiapasone));
                
                AiManager.team2.InstantiatePvtSquad(Random.Range(3, 26), 
                                                    true, 
                                                    false,
                                                    false);
            }
          
        }
    }

    private void OnRussianDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnRussianDialogEnd);
        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.LineInf);

        // Both listeners are registered together; whichever base falls first removes both, so only
        // one outcome dialog plays.
        SoldiersBase.team2.OnBaseDestroyed.AddListener(OnRussiansBaseDestroyed);
        SoldiersBase.team1.OnBaseDestroyed.AddListener(OnFrenchBaseDestroyed);
    }

    private void OnRussiansBaseDestroyed()
    {
        SoldiersBase.team2.OnBaseDestroyed.RemoveListener(OnRussiansBaseDestroyed);
        SoldiersBase.team1.OnBaseDestroyed.RemoveListener(OnFrenchBaseDestroyed);

        // The enemy base fell first: win dialog.
        StartCoroutine(OnBaseDestroyedDialogRoutine(OnWin));
    }

    private void OnFrenchBaseDestroyed()
    {
        SoldiersBase.team2.OnBaseDestroyed.RemoveListener(OnRussiansBaseDestroyed);
        SoldiersBase.team1.OnBaseDestroyed.RemoveListener(OnFrenchBaseDestroyed);

        // The player's base fell first: lose dialog.
        StartCoroutine(OnBaseDestroyedDialogRoutine(OnLose));
    }

    private IEnumerator OnBaseDestroyedDialogRoutine(Dialog destroyedDialog)
    {
        // 2 second pause before the outcome dialog.
        yield return new WaitForSeconds(2f);
        dialog.StartDialog(destroyedDialog);
    }
}

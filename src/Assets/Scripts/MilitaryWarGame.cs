/*
 * Runs a board game for two players taking turns at one screen, entirely through Unity's
 * immediate-mode GUI, from a single component that creates itself. Every OnGUI pass draws a side
 * panel and the grid, and cell clicks are routed by phase: friendly deployment, then enemy
 * deployment, then alternating battle turns until one side has no units left. All state lives in
 * this object's fields, including the unit list, the editable unit types, the selection and the
 * status line. Handlers change those fields directly, and the next GUI pass redraws from them.
 * Symbol textures are drawn pixel by pixel on first use and cached until the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Guerra2D
{
    public sealed class MilitaryWarGame : MonoBehaviour
    {
        private const int DefaultColumns = 40;
        private const int DefaultRows = 20;
        /// <summary>
        /// Bounds that ApplyBattlefieldSize uses to clamp typed sizes; for example, 5 columns
        /// becomes 10 and 100 becomes 80.
        /// </summary>
        private const int MinColumns = 10;
        private const int MaxColumns = 80;
        private const int MinRows = 8;
        private const int MaxRows = 40;
        /// <summary>
        /// Cap on units per team. It is checked only when a new unit is added during deployment, so
        /// moving an already placed unit never counts against it.
        /// </summary>
        private const int MaxUnitsPerSide = 20;

        private int columns = DefaultColumns;
        private int rows = DefaultRows;
        /// <summary>
        /// These starting values match what ResetGame and ApplyBattlefieldSize restore.
        /// </summary>
        private GamePhase phase = GamePhase.FriendlyDeployment;
        private Team activeTeam = Team.Friendly;

        /// <summary>
        /// The editable unit types. BuildDefinitions fills the list once, and several resets read
        /// definitions[0], so it must never be empty. ApplyDefinitionEditor changes entries in
        /// place, so edits survive ResetGame.
        /// </summary>
        private readonly List<UnitDefinition> definitions = new List<UnitDefinition>();
        /// <summary>
        /// Every unit on the board, both teams. Placement and movement only target empty cells, so
        /// positions stay unique and UnitAt can return the first match.
        /// </summary>
        private readonly List<BattleUnit> units = new List<BattleUnit>();
        /// <summary>
        /// Keyed by team and type id joined with an underscore; each texture is built once and
        /// freed in OnDestroy.
        /// </summary>
        private readonly Dictionary<string, Texture2D> symbolCache = new Dictionary<string, Texture2D>();

        /// <summary>
        /// selectedDefinition is the type used for the next placement. selectedUnit is a placed
        /// unit that the next click will move or act with.
        /// </summary>
        private UnitDefinition selectedDefinition;
        private BattleUnit selectedUnit;
        /// <summary>
        /// Ids only increase while a game lasts; both resets set this back to 1.
        /// </summary>
        private int nextUnitId = 1;
        private int turnNumber = 1;
        private Vector2 piecesMenuScroll;
        private bool piecesMenuOpen;
        private bool battlefieldSizeMenuOpen;
        private string status = "Jogador 1: escolha uma unidade e coloque-a na zona azul.";
        private string columnsInput = DefaultColumns.ToString();
        private string rowsInput = DefaultRows.ToString();
        /// <summary>
        /// Text that the editor fields edit directly; it is parsed and clamped only when the apply
        /// button is pressed.
        /// </summary>
        private string healthInput = "";
        private string movementInput = "";
        private string rangeInput = "";
        private string damageInput = "";
        private string ammunitionInput = "";
        /// <summary>
        /// Index into the size grid, cast to UnitSize after clamping wherever it is used.
        /// </summary>
        private int sizeInputIndex;
        /// <summary>
        /// While true, the next battle click is treated as the target of an ammunition transfer,
        /// not as a move or an attack.
        /// </summary>
        private bool ammunitionTransferMode;
        private string transferAmountInput = "1";
        /// <summary>
        /// The unit shown in the right-click popup; CloseUnitInfo clears it together with
        /// unitInfoOpen.
        /// </summary>
        private BattleUnit infoUnit;
        private bool unitInfoOpen;
        private Rect unitInfoRect = new Rect(0f, 0f, 285f, 255f);

        /// <summary>
        /// Built lazily by EnsureStyles, because GUI.skin can only be read inside OnGUI.
        /// </summary>
        private GUIStyle titleStyle, headingStyle, bodyStyle, smallStyle, centeredStyle, cellLabelStyle, unitSizeStyle, overlayTitleStyle;
        /// <summary>
        /// A 1×1 white pixel that DrawFilledRect and DrawBackground tint to paint solid areas.
        /// </summary>
        private Texture2D whiteTexture;

        // Cria e guarda o controlador independentemente da cena utilizada.
        // Assim, o jogo funciona mesmo quando o projeto ainda não possui uma cena configurada.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Bootstrap()
        {
            // Returns early if a controller already exists, so a scene that already holds the
            // component, or a later scene load, does not get a second one. DontDestroyOnLoad keeps
            // this one across scene changes.
            if (Object.FindFirstObjectByType<MilitaryWarGame>() != null) return;
            GameObject controller = new GameObject("Guerra 2D - Controlador");
            controller.AddComponent<MilitaryWarGame>();
            Object.DontDestroyOnLoad(controller);
        }

        private void Awake()
        {
            // Definitions must exist before definitions[0] is read. The white texture is made here
            // because every filled rectangle drawn later depends on it.
            BuildDefinitions();
            selectedDefinition = definitions[0];
            sizeInputIndex = 0;
            LoadDefinitionEditor(selectedDefinition);
            whiteTexture = MakeSolidTexture(Color.white);
        }

        /// <summary>
        /// Textures created at runtime with new Texture2D are not released with the component, so
        /// the cached symbols and the white pixel are destroyed explicitly.
        /// </summary>
        private void OnDestroy()
        {
            foreach (Texture2D texture in symbolCache.Values)
            {
                if (texture != null) Destroy(texture);
            }
            if (whiteTexture != null) Destroy(whiteTexture);
        }

        private void BuildDefinitions()
        {
            // Clearing first means a repeated call cannot duplicate entries. Arguments run: id,
            // name, abbreviation, description, health, movement, range, damage, ammunition.
            // Artillery, for example, has health 8, movement 2, range 5, damage 6 and ammunition
            // 5. The ids are the keys DrawInnerIcon switches on.
            definitions.Clear();
            definitions.Add(new UnitDefinition("infantry", "Infantaria", "INF", "", 10, 3, 1, 4, 8));
            definitions.Add(new UnitDefinition("armor", "Carros de Combate", "BLD", "", 16, 4, 1, 6, 6));
            definitions.Add(new UnitDefinition("artillery", "Artilharia", "ART", "", 8, 2, 5, 6, 5));
            definitions.Add(new UnitDefinition("recon", "Reconhecimento", "REC", "", 8, 6, 2, 3, 7));
            definitions.Add(new UnitDefinition("engineer", "Engenharia", "ENG", "", 11, 3, 1, 4, 6));
            definitions.Add(new UnitDefinition("airdef", "Defesa Aérea", "DA", "", 9, 3, 4, 5, 5));
            definitions.Add(new UnitDefinition("hq", "Posto de Comando", "QG", "", 7, 2, 1, 2, 4));
            definitions.Add(new UnitDefinition("logistics", "Logística", "LOG", "", 8, 3, 1, 2, 20));
            definitions.Add(new UnitDefinition("medical", "Saúde", "MED", "", 7, 3, 1, 1, 3));
            definitions.Add(new UnitDefinition("signals", "Transmissões", "TRS", "", 7, 3, 2, 2, 4));
        }

        private void EnsureStyles()
        {
            // OnGUI runs several times per frame, so the styles are built on the first call and
            // reused; titleStyle being non-null acts as the built-once flag.
            if (titleStyle != null) return;
            titleStyle = new GUIStyle(GUI.skin.label) { fontSize = 22, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleLeft, normal = { textColor = new Color(0.93f, 0.95f, 0.98f) } };
            headingStyle = new GUIStyle(GUI.skin.label) { fontSize = 15, fontStyle = FontStyle.Bold, normal = { textColor = new Color(0.92f, 0.94f, 0.97f) } };
            bodyStyle = new GUIStyle(GUI.skin.label) { fontSize = 13, wordWrap = true, normal = { textColor = new Color(0.87f, 0.89f, 0.92f) } };
            smallStyle = new GUIStyle(bodyStyle) { fontSize = 11 };
            centeredStyle = new GUIStyle(bodyStyle) { alignment = TextAnchor.MiddleCenter };
            cellLabelStyle = new GUIStyle(GUI.skin.label) { fontSize = 10, fontStyle = FontStyle.Bold, alignment = TextAnchor.LowerCenter, normal = { textColor = Color.white } };
            unitSizeStyle = new GUIStyle(GUI.skin.label) { fontSize = 11, fontStyle = FontStyle.Bold, alignment = TextAnchor.UpperCenter, normal = { textColor = new Color(0.03f, 0.04f, 0.05f) } };
            overlayTitleStyle = new GUIStyle(titleStyle) { fontSize = 28, alignment = TextAnchor.MiddleCenter };
        }

        private void OnGUI()
        {
            EnsureStyles();
            Event currentEvent = Event.current;
            // Any mouse press closes an open popup before the board is drawn. A right-click on an
            // occupied cell is handled later in this same pass by DrawCell, which reopens the
            // popup for that cell's unit.
            if (unitInfoOpen && currentEvent.type == EventType.MouseDown) CloseUnitInfo();
            DrawBackground();

            // The panel widens only while a deployment menu is open. On a 1920-pixel screen an
            // open menu gives 0.24 × 1920 = 460.8, clamped to 380. Otherwise 0.17 × 1920 = 326.4,
            // clamped to 285.
            float panelWidth = (phase == GamePhase.FriendlyDeployment || phase == GamePhase.EnemyDeployment) && (piecesMenuOpen || battlefieldSizeMenuOpen) ? Mathf.Clamp(Screen.width * 0.24f, 300f, 380f) : Mathf.Clamp(Screen.width * 0.17f, 225f, 285f);
            Rect panelRect = new Rect(14f, 14f, panelWidth, Screen.height - 28f);
            // The board takes the remaining width. The 42 subtracted covers 14 pixels of margin on
            // the left, 14 between panel and board, and 14 on the right.
            Rect boardArea = new Rect(panelRect.xMax + 14f, 14f, Screen.width - panelRect.width - 42f, Screen.height - 28f);

            DrawPanel(panelRect);
            DrawBoard(boardArea);
            // The popup is drawn after the board so it appears on top of the cells.
            if (unitInfoOpen && infoUnit != null) DrawUnitInfoPopup();
        }

        private void DrawBackground()
        {
            Color oldColor = GUI.color;
            GUI.color = new Color(0.055f, 0.070f, 0.090f);
            // Tinting the white pixel with GUI.color paints the whole screen dark; the previous
            // colour is restored so later controls are not tinted.
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), whiteTexture);
            GUI.color = oldColor;
        }

        private void DrawPanel(Rect rect)
        {
            DrawFilledRect(rect, new Color(0.090f, 0.115f, 0.140f));
            GUI.Box(rect, GUIContent.none);
            // Layout controls inside the area are placed relative to the panel's inner rectangle,
            // 14 pixels in from the sides and 12 from the top and bottom.
            GUILayout.BeginArea(new Rect(rect.x + 14f, rect.y + 12f, rect.width - 28f, rect.height - 24f));
            GUILayout.Label("GUERRA 2D", titleStyle, GUILayout.Height(30f));
            GUILayout.Label(GetPhaseTitle(), headingStyle);
            GUILayout.Space(5f);
            GUILayout.Label(status, bodyStyle, GUILayout.Height(48f));
            GUILayout.Space(4f);
            DrawTeamSummary();
            GUILayout.Space(8f);

            // Exactly one sub-panel is drawn per phase; any phase other than deployment or battle
            // falls through to the victory panel.
            if (phase == GamePhase.FriendlyDeployment || phase == GamePhase.EnemyDeployment) DrawDeploymentPanel();
            else if (phase == GamePhase.Battle) DrawBattlePanel();
            else DrawVictoryPanel();
            GUILayout.EndArea();
        }

        private string GetPhaseTitle()
        {
            switch (phase)
            {
                case GamePhase.FriendlyDeployment: return "Colocação — Nossas Forças";
                case GamePhase.EnemyDeployment: return "Colocação — Inimigo";
                // The turn number shown here only grows when play returns to the friendly side
                // (see EndTurn).
                case GamePhase.Battle: return "Batalha — Turno " + turnNumber + ": " + TeamName(activeTeam);
                case GamePhase.Victory: return "Fim da batalha";
                default: return string.Empty;
            }
        }

        private void DrawTeamSummary()
        {
            int friendlyCount = CountUnits(Team.Friendly);
            int enemyCount = CountUnits(Team.Enemy);
            GUILayout.BeginHorizontal();
            // GUI.color tints the boxes in the team colours. Afterwards it is set to plain white
            // rather than restored to its earlier value.
            GUI.color = FriendlyColor();
            GUILayout.Box("NOSSAS FORÇAS\n" + friendlyCount + "/" + MaxUnitsPerSide, GUILayout.Height(44f));
            GUI.color = EnemyColor();
            GUILayout.Box("INIMIGO\n" + enemyCount + "/" + MaxUnitsPerSide, GUILayout.Height(44f));
            GUI.color = Color.white;
            GUILayout.EndHorizontal();
        }

        private void DrawDeploymentPanel()
        {
            // The board-size menu and the pieces menu exclude each other: opening either one
            // closes the other.
            DrawBattlefieldSizeMenu();
            GUILayout.Space(6f);

            string pieceMenuLabel = piecesMenuOpen ? "PEÇAS  ▲" : "PEÇAS  ▼";
            Color oldPieceMenuColor = GUI.backgroundColor;
            GUI.backgroundColor = piecesMenuOpen
                ? new Color(0.36f, 0.63f, 0.88f)
                : new Color(0.78f, 0.82f, 0.86f);
            bool pieceMenuResult = GUILayout.Toggle(piecesMenuOpen, pieceMenuLabel, GUI.skin.button, GUILayout.Height(42f));
            GUI.backgroundColor = oldPieceMenuColor;

            // Toggle returns the clicked state on every pass. Acting only when it differs from the
            // stored flag makes the selection and status change once per click. Any toggle also
            // drops the selected placed unit.
            if (pieceMenuResult != piecesMenuOpen)
            {
                piecesMenuOpen = pieceMenuResult;
                if (piecesMenuOpen)
                {
                    battlefieldSizeMenuOpen = false;
                    piecesMenuScroll = Vector2.zero;
                }
                selectedUnit = null;
                status = piecesMenuOpen
                    ? "Menu de peças aberto. Selecione um símbolo militar."
                    : "Menu de peças fechado. Carregue em PEÇAS para voltar a abrir.";
            }

            if (piecesMenuOpen)
            {
                GUILayout.Space(6f);
                // The gallery height follows the screen: 58 percent of it, kept between 300 and
                // 620 pixels. A 900-pixel screen gives 522.
                float scrollHeight = Mathf.Clamp(Screen.height * 0.58f, 300f, 620f);
                piecesMenuScroll = GUILayout.BeginScrollView(piecesMenuScroll, GUI.skin.box, GUILayout.Height(scrollHeight));
                GUILayout.Label("Galeria de unidades", headingStyle);
                GUILayout.Label("Selecione um símbolo, edite os atributos e depois clique numa célula da sua zona de colocação.", smallStyle, GUILayout.Height(38f));
                DrawSelectedDefinitionEditor();
                GUILayout.Space(8f);
                GUILayout.Label("Tipos de unidade", headingStyle);
                foreach (UnitDefinition definition in definitions)
                {
                    bool selected = selectedDefinition == definition;
                    Color oldColor = GUI.backgroundColor;
                    GUI.backgroundColor = selected ? new Color(0.75f, 0.82f, 0.43f) : Color.white;
                    GUILayout.BeginHorizontal(GUI.skin.box, GUILayout.Height(70f));
                    // Gallery icons use the active team's symbol, so during enemy deployment the
                    // previews show the diamond frame.
                    GUILayout.Label(GetSymbolTexture(activeTeam, definition.Id), GUILayout.Width(58f), GUILayout.Height(58f));
                    GUILayout.BeginVertical();
                    if (GUILayout.Button(definition.Name, GUILayout.Height(25f)))
                    {
                        // Picking a type clears the placed-unit selection, so the next click on an
                        // empty zone cell adds a unit instead of moving one. It also copies that
                        // type's numbers into the editor fields.
                        selectedDefinition = definition;
                        selectedUnit = null;
                        LoadDefinitionEditor(definition);
                        status = definition.Name + " selecionada. Pode editar os atributos ou colocá-la no campo.";
                    }
                    GUILayout.Label("PV " + definition.MaxHealth + "  MOV " + definition.Movement + "  ALC " + definition.Range + "  " +
                                    "DANO " + definition.Damage + "  MUN " + definition.MaxAmmunition, smallStyle);
                    GUILayout.Label(definition.Description, smallStyle, GUILayout.Height(27f));
                    GUILayout.EndVertical();
                    GUILayout.EndHorizontal();
                    GUI.backgroundColor = oldColor;
                }
                GUILayout.EndScrollView();
            }

            GUILayout.Space(8f);
            // Removal is enabled only when a unit of the team now deploying is selected.
            GUI.enabled = selectedUnit != null && selectedUnit.Team == activeTeam;
            if (GUILayout.Button("Remover unidade selecionada", GUILayout.Height(32f))) RemoveSelectedUnit();
            GUI.enabled = true;
            // Finishing needs at least one unit of the active team on the board. The pieces menu
            // is closed before the phase changes.
            GUI.enabled = CountUnits(activeTeam) > 0;
            if (GUILayout.Button(phase == GamePhase.FriendlyDeployment ? "Concluir colocação azul" : "Concluir colocação vermelha e iniciar batalha",
                GUILayout.Height(42f))) { piecesMenuOpen = false; FinishDeployment(); }
            GUI.enabled = true;
            if (GUILayout.Button("Limpar a colocação deste jogador", GUILayout.Height(28f))) ClearTeam(activeTeam);
        }

        private void DrawSelectedDefinitionEditor()
        {
            // Nothing is drawn without a selected type, so the editor fields are never shown
            // detached from a definition.
            if (selectedDefinition == null) return;
            Color oldColor = GUI.backgroundColor;
            GUI.backgroundColor = new Color(0.30f, 0.48f, 0.62f);
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.Label("EDITAR — " + selectedDefinition.Name, headingStyle);
            DrawIntegerField("PV:", ref healthInput);
            DrawIntegerField("Movimento:", ref movementInput);
            DrawIntegerField("Alcance:", ref rangeInput);
            DrawIntegerField("Dano:", ref damageInput);
            DrawIntegerField("Munições:", ref ammunitionInput);
            GUILayout.Space(4f);
            GUILayout.Label(selectedUnit != null ? "Tamanho desta unidade colocada:" : "Tamanho da próxima unidade:", bodyStyle);
            // The seven labels follow the same order as the cases in GetUnitSizeName, because the
            // grid index is cast straight to UnitSize.
            string[] sizeNames = new string[] { "••  Secção", "•••  Pelotão", "I  Companhia", "II  Batalhão/Grupo", "III  Regimento", "X  Brigada", "XX  Divisão" };
            // A height of 189 pixels gives each of the seven single-column rows 27 pixels. The
            // choice only reaches a placed unit when the apply button is pressed; otherwise it
            // sets the size of the next placement.
            sizeInputIndex = GUILayout.SelectionGrid(sizeInputIndex, sizeNames, 1, GUILayout.Height(189f));
            // The clamp keeps the cast within the enum's count of values even if the stored index
            // were out of range.
            UnitSize selectedSize = (UnitSize)Mathf.Clamp(sizeInputIndex, 0, System.Enum.GetValues(typeof(UnitSize)).Length - 1);
            GUILayout.Label("Selecionado: " + GetUnitSizeIndicator(selectedSize) + " — " + GetUnitSizeName(selectedSize), smallStyle);
            GUILayout.Space(4f);
            if (GUILayout.Button("APLICAR ATRIBUTOS", GUILayout.Height(34f))) ApplyDefinitionEditor();
            GUILayout.Label("Ex.: alcance 4 permite atacar até 4 casas de distância.", smallStyle, GUILayout.Height(28f));
            GUILayout.EndVertical();
            GUI.backgroundColor = oldColor;
        }

        private void DrawIntegerField(string label, ref string value)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label, bodyStyle, GUILayout.Width(92f));
            // Input is capped at three characters, so the largest typeable value is 999.
            // Non-numeric text is only rejected when ApplyDefinitionEditor parses it.
            value = GUILayout.TextField(value, 3, GUILayout.Height(27f));
            GUILayout.EndHorizontal();
        }

        private void LoadDefinitionEditor(UnitDefinition definition)
        {
            // A null type leaves the fields unchanged. Callers run this after each selection
            // change so the fields never show a previous type's numbers.
            if (definition == null) return;
            healthInput = definition.MaxHealth.ToString();
            movementInput = definition.Movement.ToString();
            rangeInput = definition.Range.ToString();
            damageInput = definition.Damage.ToString();
            ammunitionInput = definition.MaxAmmunition.ToString();
        }

        private void ApplyDefinitionEditor()
        {
            if (selectedDefinition == null)
            {
                status = "Selecione primeiro um tipo de unidade.";
                return;
            }

            int newMaxHealth;
            int newMovement;
            int newRange;
            int newDamage;
            int newAmmunition;
            // All five fields must parse, otherwise the type stays untouched; one bad field
            // rejects the whole edit.
            if (!int.TryParse(healthInput, out newMaxHealth) || !int.TryParse(movementInput, out newMovement) ||
                !int.TryParse(rangeInput, out newRange) || !int.TryParse(damageInput, out newDamage) ||
                !int.TryParse(ammunitionInput, out newAmmunition))
            {
                status = "PV, movimento, alcance, dano e munições têm de ser números inteiros.";
                return;
            }

            // Values are clamped, not rejected: health 0 becomes 1, range 0 becomes 1 and movement
            // 150 becomes 99. Movement, damage and ammunition may be 0.
            newMaxHealth = Mathf.Clamp(newMaxHealth, 1, 999);
            newMovement = Mathf.Clamp(newMovement, 0, 99);
            newRange = Mathf.Clamp(newRange, 1, 99);
            newDamage = Mathf.Clamp(newDamage, 0, 999);
            newAmmunition = Mathf.Clamp(newAmmunition, 0, 999);

            // As unidades já colocadas pelo outro jogador mantêm o tipo com que foram colocadas.
            UnitDefinition placedDefinition = new UnitDefinition(selectedDefinition.Id, selectedDefinition.Name, selectedDefinition.Abbreviation, selectedDefinition.Description,
                selectedDefinition.MaxHealth, selectedDefinition.Movement, selectedDefinition.Range, selectedDefinition.Damage, selectedDefinition.MaxAmmunition);
            // Only the other team's units that still share this exact object are moved to the
            // snapshot, so the in-place changes below reach the active team's units alone.
            foreach (BattleUnit unit in units) if (unit.Team != activeTeam && unit.Definition == selectedDefinition) unit.Definition = placedDefinition;

            selectedDefinition.MaxHealth = newMaxHealth;
            selectedDefinition.Movement = newMovement;
            selectedDefinition.Range = newRange;
            selectedDefinition.Damage = newDamage;
            selectedDefinition.MaxAmmunition = newAmmunition;

            // The chosen size is applied only to a selected unit of the active team that uses this
            // same type; with no such unit it simply stays as the size for the next placement.
            UnitSize selectedSize = (UnitSize)Mathf.Clamp(sizeInputIndex, 0, System.Enum.GetValues(typeof(UnitSize)).Length - 1);
            if (selectedUnit != null && selectedUnit.Team == activeTeam && selectedUnit.Definition == selectedDefinition)
            {
                selectedUnit.Size = selectedSize;
            }

            // Aplica-se a todas as unidades deste jogador já colocadas do mesmo tipo e define-se a nova vida máxima.
            foreach (BattleUnit unit in units)
            {
                if (unit.Definition == selectedDefinition)
                {
                    // Health is set to the new maximum, which fully restores each affected unit.
                    // Ammunition is only lowered: a unit holding 8 under a new maximum of 5 drops
                    // to 5, while one holding 3 keeps 3.
                    unit.Health = selectedDefinition.MaxHealth;
                    unit.Ammunition = Mathf.Min(unit.Ammunition, selectedDefinition.MaxAmmunition);
                }
            }
            // Reloading shows the clamped values, so a typed health of 0 reappears as 1.
            LoadDefinitionEditor(selectedDefinition);
            status = selectedUnit != null
                ? selectedDefinition.Name + ": atributos atualizados e tamanho desta unidade definido como " + GetUnitSizeName(selectedUnit.Size) + "."
                : selectedDefinition.Name + ": PV " + newMaxHealth + ", MOV " + newMovement + ", ALC " + newRange + ", " +
                  "DANO " + newDamage + ", MUN " + newAmmunition + ". " +
                  "A próxima unidade será criada como " + GetUnitSizeName(selectedSize) + ".";
        }

        private void DrawBattlefieldSizeMenu()
        {
            string label = battlefieldSizeMenuOpen ? "CAMPO DE BATALHA  ▲" : "CAMPO DE BATALHA  ▼";
            Color oldColor = GUI.backgroundColor;
            GUI.backgroundColor = battlefieldSizeMenuOpen
                ? new Color(0.36f, 0.63f, 0.88f)
                : new Color(0.78f, 0.82f, 0.86f);
            bool result = GUILayout.Toggle(battlefieldSizeMenuOpen, label, GUI.skin.button, GUILayout.Height(42f));
            GUI.backgroundColor = oldColor;

            if (result != battlefieldSizeMenuOpen)
            {
                // Opening the menu refills the text fields from the current board size, which
                // discards any earlier typing that was never applied.
                battlefieldSizeMenuOpen = result;
                if (battlefieldSizeMenuOpen)
                {
                    piecesMenuOpen = false;
                    columnsInput = columns.ToString();
                    rowsInput = rows.ToString();
                    status = "Introduza o número de colunas e linhas do campo de batalha.";
                }
                else
                {
                    status = "Menu do tamanho do campo fechado.";
                }
            }

            if (!battlefieldSizeMenuOpen) return;

            GUILayout.Space(6f);
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.Label("Configuração do campo", headingStyle);
            GUILayout.Label("Valores permitidos: " + MinColumns + "–" + MaxColumns + " colunas e " + MinRows + "–" + MaxRows + " linhas.", smallStyle, GUILayout.Height(28f));
            GUILayout.BeginHorizontal();
            GUILayout.Label("Horizontal:", bodyStyle, GUILayout.Width(92f));
            columnsInput = GUILayout.TextField(columnsInput, 3, GUILayout.Height(28f));
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Vertical:", bodyStyle, GUILayout.Width(92f));
            rowsInput = GUILayout.TextField(rowsInput, 3, GUILayout.Height(28f));
            GUILayout.EndHorizontal();
            GUILayout.Space(6f);
            if (GUILayout.Button("Aplicar tamanho", GUILayout.Height(36f))) ApplyBattlefieldSize();
            // Resetting goes through ApplyBattlefieldSize, so it also clears the board and
            // restarts deployment.
            if (GUILayout.Button("Repor 40 × 20", GUILayout.Height(30f)))
            {
                columnsInput = DefaultColumns.ToString();
                rowsInput = DefaultRows.ToString();
                ApplyBattlefieldSize();
            }
            GUILayout.Label("Ao aplicar um novo tamanho, as peças já colocadas são removidas e a colocação recomeça pelas Nossas Forças.", smallStyle, GUILayout.Height(48f));
            GUILayout.EndVertical();
        }

        private void ApplyBattlefieldSize()
        {
            int newColumns;
            int newRows;
            // If either field fails to parse, the board stays as it was.
            if (!int.TryParse(columnsInput, out newColumns) || !int.TryParse(rowsInput, out newRows))
            {
                status = "Introduza apenas números inteiros para o tamanho do campo.";
                return;
            }

            // Clamped independently; typing 100 × 5 gives an 80 × 8 board.
            newColumns = Mathf.Clamp(newColumns, MinColumns, MaxColumns);
            newRows = Mathf.Clamp(newRows, MinRows, MaxRows);
            columns = newColumns;
            rows = newRows;
            columnsInput = columns.ToString();
            rowsInput = rows.ToString();

            // O tabuleiro é recalculado a cada desenho; as zonas de colocação acompanham
            // automaticamente os bordos esquerdo/direito quando o número total de colunas muda.
            units.Clear();
            nextUnitId = 1;
            turnNumber = 1;
            phase = GamePhase.FriendlyDeployment;
            activeTeam = Team.Friendly;
            selectedDefinition = definitions[0];
            LoadDefinitionEditor(selectedDefinition);
            selectedUnit = null;
            ammunitionTransferMode = false;
            piecesMenuScroll = Vector2.zero;
            // The reported depth comes from the new column count; with 24 columns it is 3.
            status = "Campo alterado para " + columns + " × " + rows + ". " +
                     "A zona de colocação tem " + GetDeploymentDepth() + " colunas em cada extremidade.";
        }

        private void DrawBattlePanel()
        {
            GUILayout.Label("Comandos", headingStyle);
            // Turns in this phase follow the click rules in HandleBattleClick; this panel only
            // shows the selection and its extra controls.
            GUILayout.Label("As unidades das duas forças estão sempre visíveis. Selecione uma unidade da equipa ativa e depois mova ou ataque uma unidade adversária.",
                bodyStyle, GUILayout.Height(72f));
            if (selectedUnit != null)
            {
                GUILayout.BeginVertical(GUI.skin.box);
                GUILayout.Label(selectedUnit.Definition.Name, headingStyle);
                GUILayout.Label("Equipa: " + TeamName(selectedUnit.Team), bodyStyle);
                GUILayout.Label("Vida: " + selectedUnit.Health + "/" + selectedUnit.Definition.MaxHealth, bodyStyle);
                GUILayout.Label("Movimento: " + selectedUnit.Definition.Movement + " | Alcance: " + selectedUnit.Definition.Range +
                                " | Dano: " + selectedUnit.Definition.Damage, bodyStyle);
                GUILayout.Label("Munições: " + selectedUnit.Ammunition + "/" + selectedUnit.Definition.MaxAmmunition, bodyStyle);
                GUILayout.Label("Tamanho: " + GetUnitSizeIndicator(selectedUnit.Size) + " — " + GetUnitSizeName(selectedUnit.Size), bodyStyle);
                GUILayout.Label(selectedUnit.Acted ? "Estado: já atuou neste turno" : "Estado: pronta", bodyStyle);
                GUILayout.Space(6f);
                GUILayout.BeginHorizontal();
                GUILayout.Label("Transferir:", bodyStyle, GUILayout.Width(75f));
                // The amount stays as text and is parsed only when a target is clicked, in
                // HandleAmmunitionTransfer.
                transferAmountInput = GUILayout.TextField(transferAmountInput, 3, GUILayout.Width(55f), GUILayout.Height(26f));
                GUILayout.Label("munições", smallStyle);
                GUILayout.EndHorizontal();
                // The transfer button is enabled only for a unit that has not acted and still
                // holds ammunition. Pressing it flips transfer mode, so the same button also
                // cancels.
                GUI.enabled = !selectedUnit.Acted && selectedUnit.Ammunition > 0;
                if (GUILayout.Button(ammunitionTransferMode ? "Cancelar transferência" : "Transferir para unidade adjacente", GUILayout.Height(32f)))
                {
                    ammunitionTransferMode = !ammunitionTransferMode;
                    status = ammunitionTransferMode
                        ? "Clique numa unidade aliada adjacente para transferir munições."
                        : "Transferência de munições cancelada.";
                }
                GUI.enabled = true;
                GUILayout.EndVertical();
            }
            else GUILayout.Label("Nenhuma unidade selecionada.", centeredStyle, GUILayout.Height(70f));

            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Terminar turno", GUILayout.Height(46f))) EndTurn();
            if (GUILayout.Button("Reiniciar partida", GUILayout.Height(30f))) ResetGame();
        }

        private void DrawVictoryPanel()
        {
            GUILayout.FlexibleSpace();
            // status holds the winner text that CheckVictory wrote when the phase changed.
            GUILayout.Label(status, overlayTitleStyle, GUILayout.Height(90f));
            GUILayout.Space(20f);
            // Starting a new game keeps the board size and any edited unit types.
            if (GUILayout.Button("Nova partida", GUILayout.Height(50f))) ResetGame();
            GUILayout.FlexibleSpace();
        }

        private void DrawBoard(Rect area)
        {
            float labelHeight = 54f;
            float availableWidth = area.width - 20f;
            float availableHeight = area.height - labelHeight - 20f;
            // O campo recalcula a dimensão das casas a cada desenho. Assim, as casas reduzem-se ou
            // aumentam-se automaticamente consoante o número de colunas e linhas definido pelo jogador.
            float cellSize = Mathf.Floor(Mathf.Min(availableWidth / columns, availableHeight / rows));
            // Cells never shrink below 10 pixels, so an 80-column board can overflow a small
            // window. Example: 980 by 626 pixels available on a 40 × 20 board gives min(24.5,
            // 31.3), floored to 24.
            cellSize = Mathf.Max(10f, cellSize);
            float boardWidth = cellSize * columns;
            float boardHeight = cellSize * rows;
            // The board is centred in the area, with at least 10 pixels on the left and 6 below
            // the title strip.
            float startX = area.x + Mathf.Max(10f, (area.width - boardWidth) * 0.5f);
            float startY = area.y + labelHeight + Mathf.Max(6f, (availableHeight - boardHeight) * 0.5f);

            Rect titleRect = new Rect(area.x, area.y, area.width, 44f);
            DrawFilledRect(titleRect, new Color(0.090f, 0.115f, 0.140f));
            GUI.Box(titleRect, GUIContent.none);
            GUI.Label(new Rect(titleRect.x + 14f, titleRect.y + 3f, titleRect.width - 28f, 22f), "CAMPO DE BATALHA — " + columns + " × " + rows, headingStyle);
            GUI.Label(new Rect(titleRect.x + 14f, titleRect.y + 24f, titleRect.width - 28f, 18f), columns + " colunas × " + rows + " linhas  |  Todas as unidades permanecem visíveis", smallStyle);

            // Row 0 is drawn at the top, because screen y grows downward in GUI coordinates.
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    Vector2Int position = new Vector2Int(x, y);
                    Rect rect = new Rect(startX + x * cellSize, startY + y * cellSize, cellSize, cellSize);
                    DrawCell(rect, position, cellSize);
                }
            }
            GUI.Label(new Rect(startX, startY + boardHeight + 2f, boardWidth, 18f), "A                                                                                 T", smallStyle);
        }

        private void DrawCell(Rect rect, Vector2Int position, float cellSize)
        {
            BattleUnit unit = UnitAt(position);
            Color cellColor = BaseCellColor(position);

            // Highlights are shown only during battle, for a ready unit of the active team. Green
            // marks empty cells within movement range; red marks enemies within attack range.
            if (phase == GamePhase.Battle && selectedUnit != null && selectedUnit.Team == activeTeam && !selectedUnit.Acted)
            {
                if (unit == null && IsLegalMove(selectedUnit, position)) cellColor = new Color(0.20f, 0.52f, 0.28f);
                else if (unit != null && unit.Team != activeTeam && IsUnitVisibleToActivePlayer(unit) && IsLegalAttack(selectedUnit, unit)) cellColor = new Color(0.72f, 0.25f, 0.20f);
            }
            // The selected unit's own cell is coloured last, so it overrides any zone colour or
            // highlight.
            if (selectedUnit != null && selectedUnit.Position == position) cellColor = new Color(0.78f, 0.66f, 0.20f);

            DrawFilledRect(rect, cellColor);
            GUI.Box(rect, GUIContent.none);
            Event cellEvent = Event.current;
            // Right-clicks are checked before the invisible button and consumed with Use, so
            // opening the popup never also counts as a cell click. A right-click on an empty cell
            // just leaves the popup closed.
            if (cellEvent.type == EventType.MouseDown && cellEvent.button == 1 && rect.Contains(cellEvent.mousePosition))
            {
                if (unit != null) OpenUnitInfo(unit, cellEvent.mousePosition);
                cellEvent.Use();
            }
            else if (GUI.Button(rect, GUIContent.none, GUIStyle.none)) HandleCellClick(position);

            if (unit != null && IsUnitVisibleToActivePlayer(unit))
            {
                // The margin is 9 percent of the cell but at least 2 pixels, and 10 more pixels
                // are left at the bottom for the stats line. A 24-pixel cell gets a margin of 2.16
                // and a symbol area of about 19.7 by 9.7.
                float margin = Mathf.Max(2f, cellSize * 0.09f);
                Rect symbolRect = new Rect(rect.x + margin, rect.y + margin, rect.width - margin * 2f, rect.height - margin * 2f - 10f);
                GUI.DrawTexture(symbolRect, GetSymbolTexture(unit.Team, unit.Definition.Id), ScaleMode.ScaleToFit, true);
                // The size text height is 22 percent of the cell, kept between 10 and 18; a
                // 24-pixel cell gives 5.28, raised to 10.
                float sizeHeight = Mathf.Clamp(cellSize * 0.22f, 10f, 18f);
                GUI.Label(new Rect(symbolRect.x, symbolRect.y, symbolRect.width, sizeHeight), GetUnitSizeIndicator(unit.Size), unitSizeStyle);
                GUI.Label(new Rect(rect.x + 1f, rect.yMax - 14f, rect.width - 2f, 13f), unit.Health + "PV | " + unit.Ammunition + "M", cellLabelStyle);
                // A small grey square in the top-right corner marks a unit that has acted; it
                // appears only during battle.
                if (unit.Acted && phase == GamePhase.Battle) DrawFilledRect(new Rect(rect.xMax - 9f, rect.y + 2f, 7f, 7f), new Color(0.25f, 0.25f, 0.25f));
            }
        }

        private void CloseUnitInfo()
        {
            unitInfoOpen = false;
            infoUnit = null;
        }

        private void OpenUnitInfo(BattleUnit unit, Vector2 mousePosition)
        {
            infoUnit = unit;
            unitInfoOpen = true;
            float width = 285f;
            float height = 255f;
            // The popup opens 12 pixels below and to the right of the cursor and is clamped to
            // stay 8 pixels inside the screen. A click near the right edge of a 1280-wide screen
            // puts it at x = 1280 − 285 − 8 = 987.
            float x = Mathf.Clamp(mousePosition.x + 12f, 8f, Screen.width - width - 8f);
            float y = Mathf.Clamp(mousePosition.y + 12f, 8f, Screen.height - height - 8f);
            unitInfoRect = new Rect(x, y, width, height);
        }

        private void DrawUnitInfoPopup()
        {
            // A popup left open without a unit closes itself instead of drawing.
            if (infoUnit == null) { unitInfoOpen = false; return; }
            DrawFilledRect(unitInfoRect, new Color(0.10f, 0.13f, 0.16f, 0.98f));
            GUI.Box(unitInfoRect, GUIContent.none);
            GUILayout.BeginArea(new Rect(unitInfoRect.x + 12f, unitInfoRect.y + 10f, unitInfoRect.width - 24f, unitInfoRect.height - 20f));
            GUILayout.Label(infoUnit.Definition.Name, headingStyle);
            GUILayout.Label(infoUnit.Definition.Abbreviation + "  |  " + TeamName(infoUnit.Team), smallStyle);
            GUILayout.Space(4f);
            GUILayout.Label("Tamanho: " + GetUnitSizeIndicator(infoUnit.Size) + " — " + GetUnitSizeName(infoUnit.Size), bodyStyle);
            GUILayout.Label("Vida: " + infoUnit.Health + "/" + infoUnit.Definition.MaxHealth, bodyStyle);
            GUILayout.Label("Movimento: " + infoUnit.Definition.Movement, bodyStyle);
            GUILayout.Label("Alcance: " + infoUnit.Definition.Range, bodyStyle);
            GUILayout.Label("Dano: " + infoUnit.Definition.Damage, bodyStyle);
            GUILayout.Label("Munições: " + infoUnit.Ammunition + "/" + infoUnit.Definition.MaxAmmunition, bodyStyle);
            // The description is shown only when it is not blank; every default type has an empty
            // one.
            if (!string.IsNullOrWhiteSpace(infoUnit.Definition.Description))
            {
                GUILayout.Space(4f);
                GUILayout.Label(infoUnit.Definition.Description, smallStyle);
            }
            GUILayout.EndArea();
        }

        /// <summary>
        /// Every non-null unit counts as visible, so the visibility checks in DrawCell come down to
        /// null checks and both teams are always drawn.
        /// </summary>
        private bool IsUnitVisibleToActivePlayer(BattleUnit unit) { return unit != null; }

        private Color BaseCellColor(Vector2Int position)
        {
            // Cells whose coordinates have an even sum, such as (0,0), get the lighter shade,
            // which produces the checkerboard.
            bool checker = (position.x + position.y) % 2 == 0;
            int deploymentDepth = GetDeploymentDepth();

            // A zona azul é sempre a faixa mais à esquerda e a zona vermelha a faixa mais à direita.
            // A sua largura acompanha automaticamente o tamanho horizontal definido pelo jogador.
            if (position.x < deploymentDepth) return checker ? new Color(0.14f, 0.27f, 0.38f) : new Color(0.12f, 0.23f, 0.33f);
            // These bounds match IsDeploymentCell. On a 40-column board, columns 0 to 4 are blue
            // and 35 to 39 are red.
            if (position.x >= columns - deploymentDepth) return checker ? new Color(0.39f, 0.18f, 0.18f) : new Color(0.33f, 0.15f, 0.15f);
            return checker ? new Color(0.25f, 0.28f, 0.25f) : new Color(0.21f, 0.24f, 0.21f);
        }

        private void HandleCellClick(Vector2Int position)
        {
            // In the victory phase, cell clicks do nothing.
            if (phase == GamePhase.FriendlyDeployment || phase == GamePhase.EnemyDeployment) HandleDeploymentClick(position);
            else if (phase == GamePhase.Battle) HandleBattleClick(position);
        }

        private void HandleDeploymentClick(Vector2Int position)
        {
            // The order matters. A click on any unit only selects it or refuses it, which also
            // means a move or placement can never land on an occupied cell. Next, a cell outside
            // the team's zone is refused. Only after that does the click move a selected unit or
            // add a new one.
            BattleUnit occupant = UnitAt(position);
            if (occupant != null)
            {
                if (occupant.Team == activeTeam)
                {
                    selectedUnit = occupant;
                    selectedDefinition = occupant.Definition;
                    LoadDefinitionEditor(occupant.Definition);
                    // The size grid takes the unit's size so the editor shows it and can change
                    // it.
                    sizeInputIndex = (int)occupant.Size;
                    status = occupant.Definition.Name + " selecionada. Pode alterar o tamanho, reposicionar ou remover.";
                }
                else status = "Esta unidade pertence ao outro jogador e não pode ser alterada.";
                return;
            }

            if (!IsDeploymentCell(activeTeam, position))
            {
                int deploymentDepth = GetDeploymentDepth();
                status = activeTeam == Team.Friendly
                    ? "As Nossas Forças só podem ser colocadas nas primeiras " + deploymentDepth + " colunas azuis."
                    : "O Inimigo só pode ser colocado nas últimas " + deploymentDepth + " colunas vermelhas.";
                return;
            }

            if (selectedUnit != null && selectedUnit.Team == activeTeam)
            {
                // Moving an own unit skips the unit cap and ends the selection, so the next
                // empty-cell click places a new unit.
                selectedUnit.Position = position;
                status = selectedUnit.Definition.Name + " reposicionada.";
                selectedUnit = null;
                return;
            }

            if (CountUnits(activeTeam) >= MaxUnitsPerSide)
            {
                status = "Limite de " + MaxUnitsPerSide + " unidades atingido.";
                return;
            }

            if (selectedDefinition == null) { status = "Escolha primeiro um tipo de unidade na galeria."; return; }
            UnitSize chosenSize = (UnitSize)Mathf.Clamp(sizeInputIndex, 0, System.Enum.GetValues(typeof(UnitSize)).Length - 1);
            // The new unit shares the selected type object, so later edits to that type reach it.
            // The id is taken before nextUnitId increments.
            units.Add(new BattleUnit(nextUnitId++, activeTeam, selectedDefinition, position, chosenSize));
            status = selectedDefinition.Name + " (" + GetUnitSizeName(chosenSize) + ") colocada. Pode escolher outro tamanho e continuar a adicionar unidades.";
        }

        private void HandleBattleClick(Vector2Int position)
        {
            BattleUnit target = UnitAt(position);

            // In transfer mode every click is taken as a transfer target, even on an empty cell or
            // an enemy.
            if (ammunitionTransferMode)
            {
                HandleAmmunitionTransfer(target);
                return;
            }

            // With nothing selected, the click only selects. An own unit clicked at any time
            // switches the selection.
            if (selectedUnit == null) { SelectBattleUnit(target); return; }

            if (target != null && target.Team == activeTeam) { SelectBattleUnit(target); return; }

            // A selected unit that has already acted is dropped here, before any move or attack is
            // tried.
            if (selectedUnit.Team != activeTeam || selectedUnit.Acted)
            {
                status = "Escolha uma unidade da equipa ativa que ainda não tenha atuado.";
                selectedUnit = null;
                return;
            }

            if (target == null)
            {
                if (IsLegalMove(selectedUnit, position))
                {
                    // Moving uses the unit's single action for the turn, so it cannot also attack.
                    selectedUnit.Position = position;
                    selectedUnit.Acted = true;
                    status = selectedUnit.Definition.Name + " movimentou-se e concluiu a sua ação.";
                    selectedUnit = null;
                }
                else status = "Movimento inválido: destino ocupado ou fora do alcance de movimento.";
                return;
            }

            if (target.Team != activeTeam)
            {
                // Ammunition is checked before range, so a unit with none reports that even
                // against a target out of reach.
                if (selectedUnit.Ammunition <= 0)
                {
                    status = "Esta unidade não tem munições para atacar.";
                    return;
                }

                if (IsLegalAttack(selectedUnit, target))
                {
                    // The full damage is subtracted. Artillery's 6 against a unit at 8 health
                    // leaves 2, and a second hit removes it.
                    target.Health -= selectedUnit.Definition.Damage;
                    selectedUnit.Ammunition--;
                    selectedUnit.Acted = true;
                    string attackerName = selectedUnit.Definition.Name;
                    if (target.Health <= 0)
                    {
                        string destroyedName = target.Definition.Name;
                        // A popup showing the destroyed unit is closed before the unit leaves the
                        // list.
                        if (infoUnit == target) CloseUnitInfo();
                        units.Remove(target);
                        status = attackerName + " destruiu " + destroyedName + ".";
                    }
                    else status = attackerName + " atacou " + target.Definition.Name + ": " + target.Health + " PV restantes.";
                    selectedUnit = null;
                    // Victory is checked only here, because attacks are the only way units are
                    // removed during battle.
                    CheckVictory();
                }
                else status = "O alvo está fora do alcance desta unidade.";
            }
        }

        private void HandleAmmunitionTransfer(BattleUnit target)
        {
            // No selection, an empty cell, or clicking the supplier itself ends transfer mode. A
            // wrong team, distance or amount keeps the mode on so another target can be clicked.
            if (selectedUnit == null)
            {
                ammunitionTransferMode = false;
                status = "Selecione primeiro a unidade que vai fornecer as munições.";
                return;
            }
            if (target == null)
            {
                ammunitionTransferMode = false;
                status = "Transferência cancelada: não existe uma unidade nessa célula.";
                return;
            }
            if (target == selectedUnit)
            {
                ammunitionTransferMode = false;
                status = "Transferência cancelada.";
                return;
            }
            if (target.Team != selectedUnit.Team)
            {
                status = "Só pode transferir munições para uma unidade aliada.";
                return;
            }
            // A Manhattan distance of 1 means orthogonal neighbours only; a diagonal neighbour is
            // at distance 2.
            if (Manhattan(selectedUnit.Position, target.Position) > 1)
            {
                status = "As unidades têm de estar em células adjacentes para transferir munições.";
                return;
            }

            int requestedAmount;
            if (!int.TryParse(transferAmountInput, out requestedAmount) || requestedAmount <= 0)
            {
                status = "Introduza uma quantidade válida de munições para transferir.";
                return;
            }

            // The transfer is limited by the request, the supplier's stock and the target's free
            // space. A request of 5 from a supplier holding 3, to a target at 4 of 6, moves 2.
            int targetSpace = target.Definition.MaxAmmunition - target.Ammunition;
            int transfer = Mathf.Min(requestedAmount, selectedUnit.Ammunition, targetSpace);
            if (transfer <= 0)
            {
                status = targetSpace <= 0 ? "A unidade de destino já tem a capacidade máxima de munições." : "A unidade fornecedora não possui munições disponíveis.";
                return;
            }

            selectedUnit.Ammunition -= transfer;
            target.Ammunition += transfer;
            // A successful transfer uses the supplier's action; the receiving unit keeps its own.
            selectedUnit.Acted = true;
            ammunitionTransferMode = false;
            status = selectedUnit.Definition.Name + " transferiu " + transfer + " munições para " + target.Definition.Name + ".";
            selectedUnit = null;
        }

        private void SelectBattleUnit(BattleUnit unit)
        {
            // Clicking an empty cell clears the selection. Clicking an enemy keeps the current
            // selection and only updates the status. A unit that has already acted can still be
            // selected to view its details.
            if (unit == null) { selectedUnit = null; status = "Nenhuma unidade nessa célula."; return; }
            if (unit.Team != activeTeam) { status = "Não pode selecionar uma unidade adversária como unidade ativa."; return; }
            selectedUnit = unit;
            status = unit.Acted ? unit.Definition.Name + " já atuou neste turno." :
                unit.Definition.Name + " selecionada: MOV " + unit.Definition.Movement + ", " +
                "ALC " + unit.Definition.Range + ", MUN " + unit.Ammunition + "/" + unit.Definition.MaxAmmunition + ".";
        }

        private bool IsLegalMove(BattleUnit unit, Vector2Int destination)
        {
            // Movement counts Manhattan steps with no path check, so a unit can pass other units.
            // With movement 3, a unit at (2,2) reaches (4,3) at distance 3 but not (5,3) at
            // distance 4.
            return UnitAt(destination) == null && Manhattan(unit.Position, destination) <= unit.Definition.Movement;
        }

        private bool IsLegalAttack(BattleUnit attacker, BattleUnit target)
        {
            // Range is inclusive and uses the same Manhattan metric: range 1 reaches only the four
            // orthogonal neighbours, and a target at distance 4 is hit with range 4.
            int distance = Manhattan(attacker.Position, target.Position);
            return target.Team != attacker.Team && distance <= attacker.Definition.Range;
        }

        /// <summary>
        /// Sum of the absolute coordinate differences; from (2,3) to (5,1) it is 3 + 2 = 5.
        /// </summary>
        private static int Manhattan(Vector2Int a, Vector2Int b) { return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y); }

        private void RemoveSelectedUnit()
        {
            if (selectedUnit == null) return;
            string name = selectedUnit.Definition.Name;
            // A popup showing the removed unit is closed first, so it never refers to a unit that
            // has left the list.
            if (infoUnit == selectedUnit) CloseUnitInfo();
            units.Remove(selectedUnit);
            selectedUnit = null;
            status = name + " removida da colocação.";
        }

        private void FinishDeployment()
        {
            ammunitionTransferMode = false;
            // The first call hands deployment to the enemy, with the gallery back on the first
            // type. The second call starts the battle with the friendly side on turn 1. Transfer
            // mode is cleared in both cases.
            if (phase == GamePhase.FriendlyDeployment)
            {
                phase = GamePhase.EnemyDeployment;
                activeTeam = Team.Enemy;
                selectedUnit = null;
                selectedDefinition = definitions[0];
                LoadDefinitionEditor(selectedDefinition);
                piecesMenuOpen = false;
                status = "Jogador 2: coloque as Forças Inimigas na zona vermelha. As unidades azuis permanecem visíveis.";
            }
            else
            {
                phase = GamePhase.Battle;
                activeTeam = Team.Friendly;
                selectedUnit = null;
                turnNumber = 1;
                // Only the friendly flags are reset here. The enemy's are reset when their turn
                // begins in EndTurn.
                ResetActedForTeam(activeTeam);
                status = "Nossas Forças iniciam. Todas as unidades estão visíveis.";
            }
        }

        private void EndTurn()
        {
            ammunitionTransferMode = false;
            selectedUnit = null;
            // Only the incoming team's acted flags are reset. The turn number grows only when play
            // returns to the friendly side: Friendly to Enemy stays on turn 1, and Enemy to
            // Friendly moves to turn 2.
            activeTeam = activeTeam == Team.Friendly ? Team.Enemy : Team.Friendly;
            if (activeTeam == Team.Friendly) turnNumber++;
            ResetActedForTeam(activeTeam);
            status = "Turno de " + TeamName(activeTeam) + ". Todas as unidades permanecem visíveis.";
        }

        private void CheckVictory()
        {
            bool friendlyAlive = CountUnits(Team.Friendly) > 0;
            bool enemyAlive = CountUnits(Team.Enemy) > 0;
            // The game continues while both sides have a unit; otherwise it moves to Victory. The
            // side that still has units is named the winner.
            if (friendlyAlive && enemyAlive) return;
            phase = GamePhase.Victory;
            status = friendlyAlive ? "VITÓRIA DAS NOSSAS FORÇAS" : "VITÓRIA DO INIMIGO";
            selectedUnit = null;
        }

        private void ResetGame()
        {
            // Returns to friendly deployment on the current board size. The unit types keep their
            // edits, because the definitions list is not rebuilt.
            units.Clear();
            nextUnitId = 1;
            turnNumber = 1;
            phase = GamePhase.FriendlyDeployment;
            activeTeam = Team.Friendly;
            selectedDefinition = definitions[0];
            LoadDefinitionEditor(selectedDefinition);
            selectedUnit = null;
            ammunitionTransferMode = false;
            transferAmountInput = "1";
            CloseUnitInfo();
            piecesMenuScroll = Vector2.zero;
            piecesMenuOpen = false;
            battlefieldSizeMenuOpen = false;
            status = "Jogador 1: escolha uma unidade e coloque-a na zona azul.";
        }

        private void ClearTeam(Team team)
        {
            // Removes every unit of one team and leaves the other team's units in place.
            units.RemoveAll(unit => unit.Team == team);
            selectedUnit = null;
            status = "Colocação de " + TeamName(team) + " limpa.";
        }

        private void ResetActedForTeam(Team team) { foreach (BattleUnit unit in units) if (unit.Team == team) unit.Acted = false; }

        private int CountUnits(Team team)
        {
            int count = 0;
            // A linear count over all units, run on every GUI pass by the team summary.
            foreach (BattleUnit unit in units) if (unit.Team == team) count++;
            return count;
        }

        private BattleUnit UnitAt(Vector2Int position)
        {
            // Returns the first unit found at the position; positions are unique, so that is the
            // only one.
            foreach (BattleUnit unit in units) if (unit.Position == position) return unit;
            return null;
        }

        private bool IsDeploymentCell(Team team, Vector2Int position)
        {
            // Friendly cells are the leftmost depth columns and enemy cells the rightmost, using
            // the same bounds that BaseCellColor colours.
            int deploymentDepth = GetDeploymentDepth();
            return team == Team.Friendly
                ? position.x < deploymentDepth
                : position.x >= columns - deploymentDepth;
        }

        private int GetDeploymentDepth()
        {
            // Zone depth is one eighth of the column count, kept between 2 and 5. 10 columns gives
            // 1, raised to 2; 24 gives 3; 40 and 80 both give 5.
            return Mathf.Clamp(columns / 8, 2, 5);
        }

        private static string GetUnitSizeName(UnitSize size)
        {
            switch (size)
            {
                case UnitSize.Section: return "Secção";
                case UnitSize.Platoon: return "Pelotão";
                case UnitSize.Company: return "Companhia";
                case UnitSize.BattalionGroup: return "Batalhão/Grupo";
                case UnitSize.Regiment: return "Regimento";
                case UnitSize.Brigade: return "Brigada";
                case UnitSize.Division: return "Divisão";
                // The default covers a value outside the seven known sizes; it returns a
                // placeholder name instead of failing.
                default: return "Desconhecido";
            }
        }

        private static string GetUnitSizeIndicator(UnitSize size)
        {
            switch (size)
            {
                case UnitSize.Section: return "••";
                case UnitSize.Platoon: return "•••";
                case UnitSize.Company: return "I";
                case UnitSize.BattalionGroup: return "II";
                case UnitSize.Regiment: return "III";
                case UnitSize.Brigade: return "X";
                case UnitSize.Division: return "XX";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Any value other than Friendly is named as the enemy side.
        /// </summary>
        private static string TeamName(Team team) { return team == Team.Friendly ? "Nossas Forças" : "Inimigo"; }
        private static Color FriendlyColor() { return new Color(0.32f, 0.68f, 0.96f); }
        private static Color EnemyColor() { return new Color(0.96f, 0.38f, 0.32f); }

        private void DrawFilledRect(Rect rect, Color color)
        {
            // Tints the shared white pixel and then restores GUI.color, so callers need not save
            // it themselves.
            Color oldColor = GUI.color;
            GUI.color = color;
            GUI.DrawTexture(rect, whiteTexture);
            GUI.color = oldColor;
        }

        private Texture2D GetSymbolTexture(Team team, string type)
        {
            // One texture per team and type pair; later calls return the cached instance, built at
            // 96 pixels.
            string key = team + "_" + type;
            Texture2D texture;
            if (symbolCache.TryGetValue(key, out texture)) return texture;
            texture = BuildMilitarySymbol(team, type, 96);
            symbolCache[key] = texture;
            return texture;
        }

        private static Texture2D MakeSolidTexture(Color color)
        {
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            texture.SetPixel(0, 0, color);
            // Apply sends the pixel change to the GPU; without it the texture would not show the
            // colour.
            texture.Apply();
            return texture;
        }

        private static Texture2D BuildMilitarySymbol(Team team, string type, int size)
        {
            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp
            };

            Color transparent = new Color(0f, 0f, 0f, 0f);
            Color fill = team == Team.Friendly ? new Color(0.36f, 0.70f, 0.98f, 0.92f) : new Color(0.98f, 0.39f, 0.34f, 0.92f);
            Color border = new Color(0.04f, 0.06f, 0.08f, 1f);
            // Every pixel is first set transparent, so only the shapes drawn below are opaque.
            Color[] clear = new Color[size * size];
            for (int i = 0; i < clear.Length; i++) clear[i] = transparent;
            texture.SetPixels(clear);

            if (team == Team.Friendly)
            {
                // On a 96-pixel texture the friendly frame spans x 10 to 85 and y 20 to 75
                // inclusive, a wide rectangle with a 4-pixel border.
                FillRect(texture, 10, 20, size - 11, size - 21, fill);
                DrawRect(texture, 10, 20, size - 11, size - 21, border, 4);
            }
            else
            {
                // The enemy diamond is centred at (48,48) with a radius of 96/2 − 8 = 40, leaving
                // 8 pixels clear on each side.
                FillDiamond(texture, size / 2, size / 2, size / 2 - 8, fill);
                DrawDiamond(texture, size / 2, size / 2, size / 2 - 8, border, 4);
            }

            // The inner icon uses the border colour. Apply runs once, after all pixel writes,
            // which avoids uploading the texture several times.
            DrawInnerIcon(texture, type, border, size);
            texture.Apply();
            return texture;
        }

        private static void DrawInnerIcon(Texture2D texture, string type, Color color, int size)
        {
            // On a 96-pixel texture, the inner box spans x 25 to 70 and y 30 to 65, centred at 48.
            // An unknown type id draws no icon.
            int left = 25;
            int right = size - 26;
            int top = 30;
            int bottom = size - 31;
            int cx = size / 2;
            int cy = size / 2;
            switch (type)
            {
                case "infantry":
                    // The infantry cross runs between the corners of the friendly frame, (10,20)
                    // and (85,75), so on the enemy diamond its ends fall outside the shape.
                    DrawLine(texture, 10, 20, size - 11, size - 21, color, 4);
                    DrawLine(texture, 10, size - 21, size - 11, 20, color, 4);
                    break;
                case "armor":
                    DrawEllipse(texture, cx, cy, 25, 13, color, 4);
                    break;
                case "artillery":
                    FillCircle(texture, cx, cy, 10, color);
                    break;
                case "recon":
                    // This diagonal spans the whole texture, with a filled dot at each end;
                    // SafeSet drops the brush pixels that fall past the edges.
                    DrawLine(texture, 2, size - 3, size - 3, 2, color, 5);
                    FillCircle(texture, 2, size - 3, 4, color);
                    FillCircle(texture, size - 3, 2, 4, color);
                    break;
                case "engineer":
                    DrawLine(texture, left, top, left, bottom, color, 4);
                    DrawLine(texture, left, bottom, right, bottom, color, 4);
                    DrawLine(texture, left, cy, right - 8, cy, color, 4);
                    DrawLine(texture, left, top, right, top, color, 4);
                    break;
                case "airdef":
                    DrawLine(texture, left, top, cx, bottom, color, 4);
                    DrawLine(texture, cx, bottom, right, top, color, 4);
                    DrawLine(texture, left + 8, cy - 3, right - 8, cy - 3, color, 4);
                    break;
                case "hq":
                    DrawLine(texture, cx, top, cx, bottom, color, 4);
                    DrawLine(texture, cx, bottom, right - 4, bottom - 10, color, 4);
                    break;
                case "logistics":
                    DrawRect(texture, left + 6, top + 4, right - 6, bottom - 4, color, 4);
                    DrawLine(texture, left + 8, top + 6, right - 8, bottom - 6, color, 3);
                    break;
                case "medical":
                    FillRect(texture, cx - 5, top + 4, cx + 5, bottom - 4, color);
                    FillRect(texture, left + 6, cy - 5, right - 6, cy + 5, color);
                    break;
                case "signals":
                    DrawLine(texture, cx + 6, bottom, cx - 8, cy + 4, color, 5);
                    DrawLine(texture, cx - 8, cy + 4, cx + 5, cy + 4, color, 5);
                    DrawLine(texture, cx + 5, cy + 4, cx - 8, top, color, 5);
                    break;
            }
        }

        private static void FillRect(Texture2D tex, int x0, int y0, int x1, int y1, Color c)
        {
            // Both bounds are inclusive and clamped to the texture, so a rectangle partly off the
            // texture is cut rather than failing.
            for (int y = Mathf.Max(0, y0); y <= Mathf.Min(tex.height - 1, y1); y++)
                for (int x = Mathf.Max(0, x0); x <= Mathf.Min(tex.width - 1, x1); x++)
                    tex.SetPixel(x, y, c);
        }

        private static void DrawRect(Texture2D tex, int x0, int y0, int x1, int y1, Color c, int thickness)
        {
            // Each pass draws a 1-pixel outline inset by t, so a thickness of 4 gives four nested
            // outlines.
            for (int t = 0; t < thickness; t++)
            {
                DrawLine(tex, x0 + t, y0 + t, x1 - t, y0 + t, c, 1);
                DrawLine(tex, x1 - t, y0 + t, x1 - t, y1 - t, c, 1);
                DrawLine(tex, x1 - t, y1 - t, x0 + t, y1 - t, c, 1);
                DrawLine(tex, x0 + t, y1 - t, x0 + t, y0 + t, c, 1);
            }
        }

        private static void FillDiamond(Texture2D tex, int cx, int cy, int radius, Color c)
        {
            for (int y = -radius; y <= radius; y++)
            {
                // Each row's half-width shrinks by one pixel per row away from the centre; with
                // radius 40, row 0 spans 81 pixels and row ±40 spans one.
                int width = radius - Mathf.Abs(y);
                for (int x = -width; x <= width; x++) SafeSet(tex, cx + x, cy + y, c);
            }
        }

        private static void DrawDiamond(Texture2D tex, int cx, int cy, int radius, Color c, int thickness)
        {
            for (int t = 0; t < thickness; t++)
            {
                // The outline thickens inward, with the radius shrinking by one for each pass.
                int r = radius - t;
                DrawLine(tex, cx, cy + r, cx + r, cy, c, 1);
                DrawLine(tex, cx + r, cy, cx, cy - r, c, 1);
                DrawLine(tex, cx, cy - r, cx - r, cy, c, 1);
                DrawLine(tex, cx - r, cy, cx, cy + r, c, 1);
            }
        }

        private static void DrawEllipse(Texture2D tex, int cx, int cy, int rx, int ry, Color c, int thickness)
        {
            // The outline is sampled at 360 whole degrees per ring. With rx 25, ry 13 and
            // thickness 4, the rings are 25×13, 24×12, 23×11 and 22×10.
            for (int angle = 0; angle < 360; angle++)
            {
                float angleRadians = angle * Mathf.Deg2Rad;
                for (int t = 0; t < thickness; t++)
                {
                    int x = Mathf.RoundToInt(cx + (rx - t) * Mathf.Cos(angleRadians));
                    int y = Mathf.RoundToInt(cy + (ry - t) * Mathf.Sin(angleRadians));
                    SafeSet(tex, x, y, c);
                }
            }
        }

        private static void FillCircle(Texture2D tex, int cx, int cy, int radius, Color c)
        {
            // Comparing squared distances avoids a square root; a pixel is inside when x² + y² ≤
            // r².
            int radiusSquared = radius * radius;
            for (int y = -radius; y <= radius; y++)
                for (int x = -radius; x <= radius; x++)
                    if (x * x + y * y <= radiusSquared) SafeSet(tex, cx + x, cy + y, c);
        }

        private static void DrawLine(Texture2D tex, int x0, int y0, int x1, int y1, Color c, int thickness)
        {
            // Integer line stepping in Bresenham's style: dy is kept negative, and the error term
            // decides whether x, y or both advance at each step.
            int dx = Mathf.Abs(x1 - x0);
            int sx = x0 < x1 ? 1 : -1;
            int dy = -Mathf.Abs(y1 - y0);
            int sy = y0 < y1 ? 1 : -1;
            int error = dx + dy;
            while (true)
            {
                // Each step stamps a square brush of side 2·(thickness/2)+1. Thickness 4 or 5
                // gives 5×5, and thickness 1 gives a single pixel.
                int offset = Mathf.Max(0, thickness / 2);
                for (int oy = -offset; oy <= offset; oy++)
                    for (int ox = -offset; ox <= offset; ox++)
                        SafeSet(tex, x0 + ox, y0 + oy, c);
                // The loop ends only on reaching the exact endpoint, and the endpoint is stamped
                // before the check.
                if (x0 == x1 && y0 == y1) break;
                int twice = 2 * error;
                if (twice >= dy) { error += dy; x0 += sx; }
                if (twice <= dx) { error += dx; y0 += sy; }
            }
        }

        private static void SafeSet(Texture2D tex, int x, int y, Color c)
        {
            // Writes outside the texture are skipped silently, which lets the shape helpers draw
            // past the edges.
            if (x >= 0 && y >= 0 && x < tex.width && y < tex.height) tex.SetPixel(x, y, c);
        }
    }
}

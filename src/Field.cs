/*
 * Simulates the charge on a grid of cells, with each knight in exactly one cell and dead knights
 * leaving a body behind. Cells are indexed [x, y], and y counts rows from the knights' start
 * towards the far end. Reset places the formation at row 0. TestBarrage spends the archers' reload
 * time and arrows, and clears the cells of knights it kills. MoveKnights then advances the
 * survivors and redraws both the tiles of field3D and displayImage. The field's size comes from
 * the field settings, and field3D must already have a tile at every (x, y) that Reset and Draw
 * index. checkComplete reports when the charge has ended.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The simulated charge: a grid of cells with the knights' formation at row 0, charging one cell a
/// timestep towards the archers of field3D, who shoot at them. Drawn to the tiles of field3D and
/// to displayImage, one pixel a cell.
/// </summary>
public class Field
{
    /// <summary>
    /// Gravity in m/s², used for reach and for the angle of descent.
    /// </summary>
    private const float gravity = 9.81f;

    public int width;
    public int length;
    public Cell[,] cells;
    public List<Knight> knights = new List<Knight>();
    public Texture2D displayImage;

    private Field3D field3D;
    private FieldSettings settings;
    /// <summary>
    /// These three counters are cleared by Reset.
    /// </summary>
    private int arrowsFired;
    private int steps;
    private int stepsWithoutMoving;

    public int alive => knights.Count(knight => knight.alive);

    public Field(Field3D field3D)
    {
        this.field3D = field3D;
        settings = SimulationSettings.Instance.fieldSettings;
        // Starts as 1×1 and is resized to one pixel a cell. Point filtering keeps each cell a
        // sharp square when the picture is scaled up.
        displayImage = new Texture2D(1, 1);
        displayImage.filterMode = FilterMode.Point;
        UpdateFieldDimensions();
    }

    public int GetArrowsFired()
    {
        return arrowsFired;
    }

    public void UpdateFieldDimensions()
    {
        (int newWidth, int newLength) = settings.GetFieldDimensions();
        // Loops over the larger of the old and new sizes, so tiles that fall outside the new size
        // get disabled. Going from 10×5 to 8×5 disables columns 8 and 9. On the first call width
        // and length are 0, so tiles are only enabled.
        for (int x = 0; x < Mathf.Max(width, newWidth); x++)
        {
            for (int y = 0; y < Mathf.Max(length, newLength); y++)
            {
                if (x < newWidth && y < newLength)
                {
                    field3D.EnableTile(x, y);
                }
                else
                {
                    field3D.DisableTile(x, y);
                }
            }
        }

        width = newWidth;
        length = newLength;
        // Resizing throws away every cell, so Reset has to rebuild the formation.
        cells = new Cell[width, length];
        displayImage.Reinitialize(width, length);
        field3D.UpdateFieldDimensions();
        Reset();
    }

    public void Reset()
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < length; y++)
            {
                cells[x, y] = new Cell();
                // Each tile is linked to its fresh cell.
                field3D.tiles[x, y].parentCell = cells[x, y];
            }
        }

        knights.Clear();
        // Rows 0 up to knightFormationDepth − 1 and columns padding up to padding +
        // knightFormationWidth − 1 are filled. With padding 2 and a width of 3, that means x = 2,
        // 3 and 4. The formation must fit the field.
        for (int y = 0; y < settings.knightFormationDepth; y++)
        {
            for (int x = settings.padding; x < settings.padding + settings.knightFormationWidth; x++)
            {
                Knight knight = new Knight((x, y));
                knights.Add(knight);
                cells[x, y].knight = knight;
            }
        }

        arrowsFired = 0;
        steps = 0;
        stepsWithoutMoving = 0;
        field3D.ResetArchers();
        Draw();
    }

    /// <summary>
    /// One timestep of shooting: each archer whose reload has run out shoots at a knight in reach.
    /// </summary>
    public void TestBarrage()
    {
        ArcherSettings archerSettings = SimulationSettings.Instance.archerFormationSettings;
        float timestep = SimulationSettings.Instance.GetTimestep();
        foreach (Formation formation in field3D.archerFormations)
        {
            foreach (Formation.Archer archer in formation.archers)
            {
                // Reload counts down every call, even for archers with no arrows left. Any time
                // below zero is dropped when reload is set again after a shot.
                archer.reload -= timestep;
                if (archer.reload > 0 || archer.arrows <= 0)
                {
                    continue;
                }

                // The origin is taken in the field's frame, which makes it comparable with
                // CellPosition.
                Vector3 origin = archer.transform.position - field3D.transform.position;
                // v²/g is the longest flat-ground range, reached at 45°. At 50 m/s, 2500 / 9.81 ≈
                // 254.8 m, capped here to a maxRange of 250.
                float reach = Mathf.Min(archerSettings.maxRange, archer.velocity * archer.velocity / gravity);
                Knight target = ChooseTarget(origin, reach, archerSettings);
                // An archer with no knight in reach spends neither an arrow nor reload time, and
                // tries again next timestep.
                if (target is null)
                {
                    continue;
                }

                archer.arrows--;
                archer.reload = archer.reloadTime;
                arrowsFired++;
                Shoot(archer.velocity, origin, target, formation.transform.forward, archerSettings);
            }
        }
    }

    private Vector3 CellPosition((int x, int y) position)
    {
        return new Vector3(position.x * settings.cellWidth, 0, position.y * settings.cellLength);
    }

    /// <summary>
    /// A living knight in reach, at random, weighted to the archers' preferences: close, far
    /// advanced, on a flank, among other knights.
    /// </summary>
    private Knight ChooseTarget(Vector3 origin, float reach, ArcherSettings archerSettings)
    {
        // Every weight starts at 1, so each knight in reach has a chance even when all the
        // modifiers are 0. Each term lies between 0 and 1.
        List<(Knight knight, float weight)> targets = new List<(Knight, float)>();
        foreach (Knight knight in knights.Where(knight => knight.alive))
        {
            Vector3 offset = CellPosition(knight.position) - origin;
            offset.y = 0;
            float distance = offset.magnitude;
            if (distance > reach)
            {
                continue;
            }

            var (x, y) = knight.position;
            float closeness = 1 - distance / reach;
            float advance = (float)y / Mathf.Max(length - 1, 1);
            // Flank is 1 at an edge column and 0 at the centre. With a width of 11, x = 0 gives 1,
            // and x = 5 gives 1 − 5/5 = 0.
            float flank = 1 - Mathf.Min(x, width - 1 - x) / Mathf.Max((width - 1) / 2f, 1);
            int neighbours = 0;
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    // Only living knights count as neighbours; bodies don't.
                    if ((dx != 0 || dy != 0) && Inside(x + dx, y + dy) && cells[x + dx, y + dy].knight is not null)
                    {
                        neighbours++;
                    }
                }
            }
            targets.Add((knight, 1 + archerSettings.distanceMod * closeness + archerSettings.forwardMod * advance + archerSettings.flankingMod * flank + archerSettings.clusterMod * neighbours / 8f));
        }

        // Picks a knight with chance proportional to its weight. With weights 1, 2 and 1 and a
        // pick of 2.5, the pick is 1.5 after the first knight and −0.5 after the second, so the
        // second knight is chosen.
        float pick = Random.value * targets.Sum(target => target.weight);
        foreach (var (knight, weight) in targets)
        {
            pick -= weight;
            if (pick <= 0)
            {
                return knight;
            }
        }
        // Covers a pick left just above zero by float rounding. With no knight in reach, it
        // returns null.
        return targets.Count > 0 ? targets[targets.Count - 1].knight : null;
    }

    /// <summary>
    /// The arrow strays by the aim error; where it lands on a knight, a ray along its descent through
    /// the same offset from the knight model's position finds the armour it strikes.
    /// </summary>
    private void Shoot(float velocity, Vector3 origin, Knight target, Vector3 facing, ArcherSettings archerSettings)
    {
        // forward is the flat unit direction of the shot, and side is the horizontal direction
        // across it. The arc is the flat angle between the formation's facing and that direction.
        Vector3 aim = CellPosition(target.position) - origin;
        aim.y = 0;
        float distance = aim.magnitude;
        Vector3 forward = aim / distance;
        Vector3 side = Vector3.Cross(Vector3.up, forward);
        facing.y = 0;
        Vector2 error = archerSettings.GetAimError(distance, Vector3.Angle(facing, forward));

        // Gaussian scales the error, so the error in degrees acts as one standard deviation. At
        // 100 m with 2°, one deviation shifts the landing by 100 × tan 2° ≈ 3.5 m. The horizontal
        // error moves the landing sideways, and the vertical error moves it long or short.
        Vector3 landing = CellPosition(target.position)
            + side * distance * Mathf.Tan(Gaussian() * error.x * Mathf.Deg2Rad)
            + forward * distance * Mathf.Tan(Gaussian() * error.y * Mathf.Deg2Rad);
        // The arrow is rounded to the nearest cell. It misses if it lands outside the field or on
        // a cell with no living knight.
        int x = Mathf.RoundToInt(landing.x / settings.cellWidth);
        int y = Mathf.RoundToInt(landing.z / settings.cellLength);
        if (!Inside(x, y) || cells[x, y].knight is null)
        {
            return;
        }

        // The arrow comes down at the angle it was launched at.
        float descent = Mathf.Asin(Mathf.Min(1, gravity * distance / (velocity * velocity))) / 2;
        // The angle solves sin 2θ = g·d / v² and is the lower of the two solutions. With v = 50
        // and d = 100, asin(0.392) / 2 ≈ 11.6°. The Min caps the ratio at 1.
        Vector3 direction = forward * Mathf.Cos(descent) + Vector3.down * Mathf.Sin(descent);
        // The landing point's offset from its cell is carried over onto the knight model, so the
        // model takes the hit where the arrow would strike.
        Vector3 point = SimulationSettings.Instance.hitConfirmationTarget.position + landing - CellPosition((x, y));
        // The ray starts 20 m back and runs 40 m, so it passes through the point. Hits on
        // colliders without an ArmourPiece count as no strike.
        if (Physics.Raycast(new Ray(point - direction * 20f, direction), out RaycastHit hit, 40f) && hit.transform.TryGetComponent(out ArmourPiece piece))
        {
            Knight knight = cells[x, y].knight;
            // The angle is measured between the incoming arrow and the surface normal, so 0° is a
            // head-on hit.
            field3D.tiles[x, y].ShootKnight(piece, velocity, Vector3.Angle(-direction, hit.normal), direction);
            // A knight killed by the shot leaves a body, which blocks movement and is drawn red.
            if (!knight.alive)
            {
                cells[x, y].knight = null;
                cells[x, y].body = true;
            }
        }
    }

    private static float Gaussian()
    {
        // Box–Muller transform: gives a standard normal value with mean 0 and deviation 1.
        return Mathf.Sqrt(-2 * Mathf.Log(1 - Random.value)) * Mathf.Cos(2 * Mathf.PI * Random.value);
    }

    private bool Inside(int x, int y)
    {
        return 0 <= x && x < width && 0 <= y && y < length;
    }

    /// <summary>
    /// Front rows first, each living knight steps forward, else to a free diagonal; on foot he steps
    /// every other timestep. On the last row he has reached the line.
    /// </summary>
    public void MoveKnights()
    {
        // steps rises before the check, so knights on foot move on steps 1, 3, 5 and so on.
        steps++;
        bool moved = false;
        // Front rows go first so that each knight frees its cell before the one behind him is
        // tried. ToList takes a snapshot because positions change during the loop.
        foreach (Knight knight in knights.Where(knight => knight.alive).OrderByDescending(knight => knight.position.y).ToList())
        {
            var (x, y) = knight.position;
            if (y == length - 1 || (!knight.horse && steps % 2 == 0))
            {
                continue;
            }

            // Straight ahead is tried first, then left, then right. Cells holding a knight or a
            // body are blocked.
            foreach (int dx in new[] { 0, -1, 1 })
            {
                if (Inside(x + dx, y + 1) && cells[x + dx, y + 1].knight is null && !cells[x + dx, y + 1].body)
                {
                    cells[x, y].knight = null;
                    cells[x + dx, y + 1].knight = knight;
                    knight.position = (x + dx, y + 1);
                    moved = true;
                    break;
                }
            }
        }

        // A field of only foot knights has nobody moving on every even step, so checkComplete
        // needs two still steps in a row before it ends the run.
        stepsWithoutMoving = moved ? 0 : stepsWithoutMoving + 1;
        Draw();
    }

    public bool checkComplete()
    {
        // With no knights at all, All returns true.
        return knights.All(knight => !knight.alive || knight.position.y == length - 1) || stepsWithoutMoving >= 2;
    }

    private void Draw()
    {
        CellValues values = SimulationSettings.Instance.displayValues;
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < length; y++)
            {
                Cell cell = cells[x, y];
                Tile3D tile = field3D.tiles[x, y];
                Color colour = values.empty;
                // Colours are chosen in order of priority: body, then knight on foot, then injured
                // horse, then unharmed.
                tile.SetKnightCollider(cell.knight is not null || cell.body);
                tile.SetBody();
                if (cell.body)
                {
                    colour = values.dead;
                    tile.SetRed();
                }
                else if (cell.knight is not null && !cell.knight.horse)
                {
                    colour = values.onFoot;
                    tile.SetBlue();
                }
                else if (cell.knight is not null && cell.knight.horseInjuries > 0)
                {
                    colour = values.injured;
                    tile.SetYellow();
                }
                else if (cell.knight is not null)
                {
                    colour = values.unharmed;
                    tile.SetGreen();
                }
                displayImage.SetPixel(x, y, colour);
            }
        }
        // Apply uploads the pixels set above; until it runs, the SetPixel changes don't show.
        displayImage.Apply();
    }
}

/// <summary>
/// Each constant is an opaque service identifier and must match its registered entry exactly. The
/// field name and trailing note do not identify which achievement the string unlocks; only the
/// string value does. Constants are inlined into the code that uses them, so a changed value only
/// takes effect once that code is rebuilt.
/// </summary>
public static class GPGSIds
{

    /// <summary>
    /// Group of identifiers for the god-hero achievements. Keep the field names stable, because
    /// callers refer to them by name.
    /// </summary>
    public const string achievement_myth_of_myths = "CgkIhOvJ35kGEAIQqQE"; //Win as Zeus, Ares, or Noone
    public const string achievement_observed = "CgkIhOvJ35kGEAIQmgE"; //win a run with noone only

    public const string achievement_pacifist = "CgkIhOvJ35kGEAIQlQE"; //Lose a run as Zeus, Ares, or Noone
    public const string achievement_want_to_make_a_deal = "CgkIhOvJ35kGEAIQiQE"; //win a run with ares and imps only
    public const string achievement_forgotten_prayers = "CgkIhOvJ35kGEAIQaA"; //start a run with pray on altar going on

    public const string achievement_primal_instinct = "CgkIhOvJ35kGEAIQpQE"; //win a run with oni leading
    public const string achievement_the_feast_and_the_lightning = "CgkIhOvJ35kGEAIQoAE";//win a run with kokomi leading

    /// <summary>
    /// The trailing notes give the unlock condition as written. Check the service entry before
    /// relying on a note.
    /// </summary>
    public const string achievement_a_crown_for_a_king = "CgkIhOvJ35kGEAIQuQE"; //obtain betillas pill
    public const string achievement_sub_zero = "CgkIhOvJ35kGEAIQpwE"; //obtain burnt scarf
    public const string achievement_an_irreparable_loss = "CgkIhOvJ35kGEAIQvwE"; //obtain bad encore
    public const string achievement_forbidden_fishing_tactics = "CgkIhOvJ35kGEAIQhgE"; //obtain slippery shoes

    public const string achievement_cleric_only_run = "CgkIhOvJ35kGEAIQrAE";//obtain any 1 item of your choice
    public const string achievement_unlimited_power = "CgkIhOvJ35kGEAIQcg"; //obtain rain stick
    public const string achievement_all_mighty_heroes = "CgkIhOvJ35kGEAIQlgE";//obtain gargoyle head
    public const string achievement_knowledge_on_a_stick = "CgkIhOvJ35kGEAIQngE";//obtain repairing kit
    public const string achievement_the_original_dpop = "CgkIhOvJ35kGEAIQvQE";//obtain neon sign

    public const string achievement_upgrades = "CgkIhOvJ35kGEAIQtAE";//obtain dark locket
    public const string achievement_good_troublemaker = "CgkIhOvJ35kGEAIQjAE"; //obtain veil of sorrow
    public const string achievement_losing_patience = "CgkIhOvJ35kGEAIQpAE";//obtain melting popsicle
    public const string achievement_burnt_scarf = "CgkIhOvJ35kGEAIQaQ"; //obtain justice
    public const string achievement_bad_encore = "CgkIhOvJ35kGEAIQeA"; //obtain gold mask
    public const string achievement_slippery_shoes = "CgkIhOvJ35kGEAIQnwE"; //obtain magic wand
    public const string achievement_the_frost_witch = "CgkIhOvJ35kGEAIQggE"; //obtain golden harpy brooch
    public const string achievement_the_master_tactician = "CgkIhOvJ35kGEAIQlAE"; //obtain the seed
    public const string achievement_gardener_service = "CgkIhOvJ35kGEAIQnAE"; //pet Peter with no pats
    public const string achievement_democracy = "CgkIhOvJ35kGEAIQkgE"; //kill 100 enemys with king
    /// <summary>
    /// No unlock note is attached to this identifier.
    /// </summary>
    public const string achievement_only_mortal = "CgkIhOvJ35kGEAIQuwE";

    public const string achievement_the_deep_cultist = "CgkIhOvJ35kGEAIQtQE"; //trinket
    public const string achievement_slippery_target = "CgkIhOvJ35kGEAIQjgE"; //brave lion
    public const string achievement_the_cyclops = "CgkIhOvJ35kGEAIQswE"; //herb tea
    public const string achievement_isekaied = "CgkIhOvJ35kGEAIQuAE"; //clownie
    public const string achievement_eclipse = "CgkIhOvJ35kGEAIQag"; //mayors pad

    public const string achievement_achoo = "CgkIhOvJ35kGEAIQkQE"; // green book
    public const string achievement_the_shadows = "CgkIhOvJ35kGEAIQnQE"; //axe of loyalty
    public const string achievement_tyrant_ruler = "CgkIhOvJ35kGEAIQxAE"; //fireman treasure
    public const string achievement_the_truth = "CgkIhOvJ35kGEAIQaw"; //callalily
    public const string achievement_raining_goods = "CgkIhOvJ35kGEAIQdw"; //feitan
    public const string achievement_karghlas_rampage = "CgkIhOvJ35kGEAIQbQ"; // gold horgleg

    public const string achievement_gang_of_scoundrels = "CgkIhOvJ35kGEAIQxQE"; //bottomless trash can

    public const string achievement_the_3 = "CgkIhOvJ35kGEAIQgAE"; //cursed folder
    public const string achievement_the_medusa = "CgkIhOvJ35kGEAIQgQE"; //bottomless pot
    public const string achievement_the_toy_maker = "CgkIhOvJ35kGEAIQjwE"; //niggardliness of centipede
    public const string achievement_the_forgotten_army_ii = "CgkIhOvJ35kGEAIQfg"; //nobody likes mosquitos
    public const string achievement_heavens_fury = "CgkIhOvJ35kGEAIQhQE"; //come on boy

    public const string achievement_war_experience = "CgkIhOvJ35kGEAIQcA"; //winner
    public const string achievement_who_is_a_good_boy = "CgkIhOvJ35kGEAIQqwE"; //incandescent magic stick
    public const string achievement_gran_finale = "CgkIhOvJ35kGEAIQvgE"; //breathe deeply

    public const string achievement_magic_kit_for_newbies = "CgkIhOvJ35kGEAIQhwE"; //hongiu
    public const string achievement_dimensional_treasure = "CgkIhOvJ35kGEAIQlwE"; //space dandy

    public const string achievement_the_rage_and_the_dead = "CgkIhOvJ35kGEAIQogE"; //resident evil
    public const string achievement_dog_ball = "CgkIhOvJ35kGEAIQoQE"; //sunchips

    public const string achievement_rough_start = "CgkIhOvJ35kGEAIQfw"; //kumbaya my lord
    public const string achievement_the_best_defense = "CgkIhOvJ35kGEAIQjQE"; //moonpath to the east
    /// <summary>
    /// No unlock note is attached to this identifier.
    /// </summary>
    public const string achievement_the_druid = "CgkIhOvJ35kGEAIQZg";

    public const string achievement_father_of_kaiju = "CgkIhOvJ35kGEAIQcw"; //small stick
    public const string achievement_its_alive = "CgkIhOvJ35kGEAIQew";//feed the maw

    public const string achievement_calla_lily = "CgkIhOvJ35kGEAIQwAE"; //kill the shadow king with king
    public const string achievement_the_sharkmancer = "CgkIhOvJ35kGEAIQeg"; //quantum locket

    public const string achievement_sonic_boom = "CgkIhOvJ35kGEAIQsQE"; //obtain bottomless trash can
    public const string achievement_learning = "CgkIhOvJ35kGEAIQZQ"; // kill norn boss
    public const string achievement_progress = "CgkIhOvJ35kGEAIQsgE"; // kill the brightblade
    public const string achievement_resistance_certificate = "CgkIhOvJ35kGEAIQwgE"; // kill hippokampos
    public const string achievement_overqualified_musician = "CgkIhOvJ35kGEAIQigE"; //kill the giant
    /// <summary>
    /// No unlock notes are attached to this identifier or the next.
    /// </summary>
    public const string achievement_unusual_collection = "CgkIhOvJ35kGEAIQvAE";
    public const string achievement_too_hot = "CgkIhOvJ35kGEAIQrwE";

    public const string achievement_marksmanship_test = "CgkIhOvJ35kGEAIQbA"; //with a huntress win node 3 of par-capane
    public const string achievement_freezing_stare = "CgkIhOvJ35kGEAIQsAE"; // win node 3 with frost witch
    public const string achievement_dordwins_son = "CgkIhOvJ35kGEAIQkwE"; //with any cleric win node 3 of lower dungeons
    public const string achievement_the_ronin = "CgkIhOvJ35kGEAIQdQ"; //with a yokai in first position win the final battle vs the yokai boss
    public const string achievement_the_oni = "CgkIhOvJ35kGEAIQqAE"; //win the final battle with any woodlander in first position
    public const string achievement_cousin = "CgkIhOvJ35kGEAIQtwE"; //win the final battle as a ronin
    public const string achievement_golden_breeze = "CgkIhOvJ35kGEAIQcQ"; //complete par-capane run with 9 items in Zeus team
    public const string achievement_high_quality_baguette = "CgkIhOvJ35kGEAIQbw"; //obtain small stick
    public const string achievement_get_a_pump = "CgkIhOvJ35kGEAIQqgE"; //win the final metal node with an alchemist as leader
    public const string achievement_beehold = "CgkIhOvJ35kGEAIQowE"; //run with max level ronin
    public const string achievement_hug_like_a_kraken = "CgkIhOvJ35kGEAIQhAE"; //win final battle with a woodlander in first position using bloodwitch buff
    public const string achievement_elite_warrior = "CgkIhOvJ35kGEAIQmQE"; //run with max level hallows

    public const string achievement_the_viking = "CgkIhOvJ35kGEAIQgwE"; //win the final battle at the hallow gate node with hammer item
    public const string achievement_the_forgotten_army_i = "CgkIhOvJ35kGEAIQZw"; // win with max level par-capane run using 9 itemsof the same node
    public const string achievement_mad = "CgkIhOvJ35kGEAIQkAE"; // win final node at hallows title with a sharkmancer
    public const string achievement_the_huntress = "CgkIhOvJ35kGEAIQrgE"; //win the nerts battle with max level huntress
    public const string achievement_inception = "CgkIhOvJ35kGEAIQwwE"; //finish the run as Ares, Inception Item
    public const string achievement_perfectionist = "CgkIhOvJ35kGEAIQiAE"; //finish the run with Ares legacy
    public const string achievement_ecofriendly = "CgkIhOvJ35kGEAIQtgE"; //finish final node with Zeus
    /// <summary>
    /// No unlock note is attached to this identifier.
    /// </summary>
    public const string achievement_run_it_is_a_sharknado = "CgkIhOvJ35kGEAIQpgE";
    public const string achievement_undying = "CgkIhOvJ35kGEAIQwQE"; //win par-capane first corruption node with cleric first position and hammer item
    public const string achievement_golden_harpy_brooch = "CgkIhOvJ35kGEAIQdg"; //win par-capane first corruption node with cleric first position and necronomicrown item
    public const string achievement_the_seed = "CgkIhOvJ35kGEAIQiwE"; //win par-capane first corruption node with cleric first position and frostwitch item
    public const string achievement_dj_vu = "CgkIhOvJ35kGEAIQeQ"; //win par-capane first corruption node with cleric first position and viking item
    public const string achievement_apologies = "CgkIhOvJ35kGEAIQrQE"; //win par-capane first corruption node with cleric first position and deepcultist item
    public const string achievement_frozen_tools = "CgkIhOvJ35kGEAIQmwE"; //win par-capane first corruption node with cleric first position and sharkmancer item

    /// <summary>
    /// The identifiers from here to the end have no unlock notes.
    /// </summary>
    public const string achievement_quickdraw = "CgkIhOvJ35kGEAIQdA";
    public const string achievement_breathe_deeply = "CgkIhOvJ35kGEAIQbg";
    public const string achievement_incandescent_magic_stick = "CgkIhOvJ35kGEAIQmAE";
    public const string achievement_come_on_boy = "CgkIhOvJ35kGEAIQfQ";
    public const string achievement_winner = "CgkIhOvJ35kGEAIQfA";
    public const string achievement_nobody_likes_mosquitos = "CgkIhOvJ35kGEAIQugE";
}

/*
 * Exposes a Hero from the Heroes namespace through a single getter.
 */
using Heroes;

public interface IHeroHolder
{
    Hero GetHero();
}

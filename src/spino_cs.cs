public class spino_cs : dino_cs
{
}

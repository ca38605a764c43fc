public class tric_cs : dino_cs
{
}

/*
 * Lists the alarm functions of SC16_MLG. The device stores the choice as a single set bit whose
 * position equals the enum value, so F1 to F6 occupy bits 0 to 5. The attribute on each member
 * carries its editor texts.
 */
using Common.Library.Attributes;

namespace IxvoNix.Core.ConcreteModels.MLG.SC16
{
    public enum ALARMFUNC
    {
        /// <summary>No alarm function: its position lies outside the byte, so no bit is set.</summary>
        NONE = -1,
        [EditorFieldPenetration("Funkcja #1", "Stan zasilania 2", "Stan zasilania 2", "Stan zasilania 1", "Stan zasilania 1", "Błąd uniwersalny protokołu pisemnieniczego (ERR.COM)")]
        F1,
        [EditorFieldPenetration("Funkcja #2", "Kod 98", "Kod 98", "Kod 99", "Kod 99", "Nieprawidłowe dane KLIENT na porcie 1, 2 lub EoE (kod = 105)")]
        F2,
        [EditorFieldPenetration("Funkcja #3", "Stan zasilania 2", "Stan zasilania 2", "Stan zasilania 1", "Stan zasilania 1", "Niezgodność połączonej konfiguracji ze skonfigurowaną liczbą modułów (kod = 92)")]
        F3,
        [EditorFieldPenetration("Funkcja #4", "Całkowita rozbieżność punktów dyskretnych ze źródłem MLG - IP-MLG (69)", "Całkowita rozbieżność punktów dyskretnych ze źródłem MLG - IP-MLG (69)", "Całkowita rozbieżność punktów dyskretnych ze źródłem MLG - IP-MLG (69)", "Całkowita rozbieżność punktów dyskretnych ze źródłem MLG - IP-MLG (69)", "")]
        F4 = 3 | F1,
        [EditorFieldPenetration("Funkcja #5", "Stan zasilania 2", "Stan zasilania 2", "Stan zasilania 1", "Stan zasilania 1", "Brak logicznej siatki (kod = 154)")]
        F5,
        F6
    }
}

using System;
using MelveLin.util;

namespace MelveLin.util
{
    /// <summary>
    /// Plain data holder; every field is a public string and stays null until assigned.
    /// </summary>
    public class CURSItem
    {        
        public String okud; //Показатель ОКУД
        public String code; //Код вида информации
        public String idp; //ID отчетного периода
        public String title; //Краткое наименование
        public String formCode; //Код формата
        public String okpoName; //Наименование ОКПО
    }
}

namespace veldaza.CloudCude.Evaluate.Model
{
    public enum TaskTypeEnum
    {
        All,

        Objective,

        Subjective,

        Exercises,

        Test
    }

    public enum TaskFileEnum
    {
        /// <summary>
        /// Numbering starts at 1: jgw=1, jgt=2, jge=3, jgs=4; zero is not a member.
        /// </summary>
        jgw = 1,
        jgt,
        jge,
        jgs
    }
    public enum TaskStatusEnum
    {
        NoBegin,
        Having,
        End
    }

    public enum TrainingItemType
    {
        Item,
        Text,
        Image,
        // The numbered question item, under the name the preview uses.
        Answer = Item,
        // The scored item and the text-only item, under the names the teacher client uses.
        Task = Item,
        Information = Text
    }
}

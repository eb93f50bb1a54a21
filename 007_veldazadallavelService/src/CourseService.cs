/*
 * Fetches course data from the remote service: the course list and, for a course ID, its folders,
 * resources, tasks and virtual-training output. Each method starts a task and calls
 * HttpRequestMethod.Connection with an operation name and a string array of arguments. A null
 * reply counts as failure, and any exception's message goes to errorCallback. The class keeps no
 * state, and the four per-course methods take the same courseID string and do not depend on one
 * another.
 */
using veldaza.dallavel.Model.Course;
using veldaza.dallavel.Model.Course.TrainingCenter;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using veldaza.dallavel.Communication;
using LogArgs = veldaza.dallavel.Communication.LogArgs;

namespace veldaza.dallavel.Service
{
    public class CourseService
    {
        public void GetCourseList(Action<List<CourseModel>> successCallback, Action<string> errorCallback = null)
        {
            // The method returns before the request finishes. Results arrive only through the
            // callbacks, which run inside the started task.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The operation name sent, ChooseMyCourses, differs from the method name. An
                    // empty argument array is passed because this method takes no parameters.
                    var response = HttpRequestMethod.Connection<List<CourseModel>>("ChooseMyCourses", new string[] { });
                    // Only null is rejected, so an empty list is still delivered to
                    // successCallback.
                    if (response != null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取课群失败");
                    }
                }
                catch (Exception ex)
                {
                    // If errorCallback is null, failures are dropped silently, including
                    // exceptions thrown by successCallback.
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void GetAllDirList(string courseID, Action<List<DirModel>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // courseID is sent as given; a null or empty ID is not checked here.
                    var response = HttpRequestMethod.Connection<List<DirModel>>("GetAllDirList", new string[] { courseID });
                    if (response != null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取课程体系文件夹失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void GetAllResList(string courseID, Action<List<ResModel>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<List<ResModel>>("GetAllResList", new string[] { courseID });
                    if (response != null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取课程体系资源失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }

        public void GetAllTaskLists(string courseID, Action<List<TaskModel>> successCallback, Action<string> errorCallback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Same pattern as GetAllDirList; only the operation name, result type and
                    // failure message differ.
                    var response = HttpRequestMethod.Connection<List<TaskModel>>("GetAllTaskLists", new string[] { courseID });
                    if (response != null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取课程体系任务失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
        /// <summary>
        /// Unlike the list methods, the reply is a single output object, so success means only that
        /// the returned object is not null.
        /// </summary>
        public void GetAllVirResList(string courseID,Action<GetAllVirResListOutput> successCallback, Action<string> errorCallback = null)
        {

            Task.Factory.StartNew(() =>
            {
                try
                {
                    var response = HttpRequestMethod.Connection<GetAllVirResListOutput>("GetAllVirResList", new string[] { courseID });
                    if (response != null)
                    {
                        successCallback?.Invoke(response);
                    }
                    else
                    {
                        errorCallback?.Invoke("获取虚拟实训中心考核、练习失败");
                    }
                }
                catch (Exception ex)
                {
                    errorCallback?.Invoke(ex.Message);
                }
            });
        }
    }
}
